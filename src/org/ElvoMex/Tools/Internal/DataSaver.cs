/*
 * Persists values as JSON in one file in the application's base directory. The file is read once
 * into memory on first use and rewritten in full on every save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace org.ElvoMex.Tools.Internal
{
    public static class DataSaver
    {
        private static readonly string _path = System.IO.Path.Combine(AppContext.BaseDirectory, "DataSaver.json");
        /// <summary>
        /// The file is read only in the static initializer, so changes made to it while running are
        /// not seen.
        /// </summary>
        private static readonly Dictionary<string, JsonElement> _values = File.Exists(_path)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(_path))
            : new Dictionary<string, JsonElement>();

        public static void Save<T>(T value, string key, bool global = true)
        {
            _values[StoreKey(key, global)] = JsonSerializer.SerializeToElement(value);
            // Each save rewrites every stored value, not just the changed one.
            File.WriteAllText(_path, JsonSerializer.Serialize(_values));
        }

        public static T Load<T>(string key, bool global = true)
        {
            // A missing key gives default(T), for example null for string or false for bool.
            return _values.TryGetValue(StoreKey(key, global), out var value) ? value.Deserialize<T>() : default;
        }

        /// <summary>
        /// For example, key "Token" with global false is stored as "local.Token".
        /// </summary>
        private static string StoreKey(string key, bool global) => global ? key : "local." + key;
    }
}
