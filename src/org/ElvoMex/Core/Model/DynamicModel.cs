/*
 * Key-value store whose writes raise change events. Set skips a value equal to the stored one;
 * otherwise it stores the value and fires On{key}Changed with it. SilentSet stores without an
 * event, and Refresh fires one for the current value. Reads convert through EventManager.Convert
 * and return the default for missing or null keys.
 */
using System.Collections.Generic;

namespace org.ElvoMex.Core.Model
{
    public class DynamicModel
    {
        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        public EventManager EventManager { get; } = new EventManager();

        public IEnumerable<KeyValuePair<string, object>> Fields => _fields;

        public T Get<T>(string key, T defaultValue = default)
        {
            if (!_fields.TryGetValue(key, out var value) || value == null)
            {
                return defaultValue;
            }
            return (T)EventManager.Convert(value, typeof(T));
        }

        public int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public long GetLong(string key, long defaultValue = 0) => Get(key, defaultValue);
        public float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public bool GetBool(string key, bool defaultValue = false) => Get(key, defaultValue);
        public string GetString(string key, string defaultValue = null) => Get(key, defaultValue);
        public List<T> GetList<T>(string key, List<T> defaultValue = null) => Get(key, defaultValue);

        public void Set<T>(string key, T value)
        {
            // Uses object.Equals, so a new list or queue instance always counts as a change, while
            // equal boxed numbers do not.
            if (_fields.TryGetValue(key, out var old) && Equals(old, value))
            {
                return;
            }
            SilentSet(key, value);
            Refresh(key);
        }

        public void Set(string key, object value)
        {
            Set<object>(key, value);
        }

        public void SilentSet<T>(string key, T value)
        {
            _fields[key] = value;
        }

        public void Refresh(string key)
        {
            EventManager.Invoke(Constants.OnChanged(key), _fields.GetValueOrDefault(key));
        }

        public void Remove(string key)
        {
            // Removing a key fires no change event.
            _fields.Remove(key);
        }

        public void Dec(string key, int value)
        {
            // For example, Dec("Lives", 1) on 3 stores 2. A missing key counts as 0.
            Set(key, GetInt(key) - value);
        }
    }
}
