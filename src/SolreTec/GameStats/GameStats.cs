using System.Collections.Generic;

namespace SolreTec.GameStats
{
    public class GameStats
    {
        private readonly Dictionary<string, long> _values = new Dictionary<string, long>();

        public virtual void AddStat(string stat, long value, bool resetOldValue = false)
        {
            Add(stat, value, resetOldValue);
        }

        public virtual void AddTimedAction(string stat, string action, long value = 0, bool resetOldValue = false, bool isNotResetTimer = false)
        {
            Add(stat + "_" + action, value, resetOldValue);
        }

        private void Add(string stat, long value, bool resetOldValue)
        {
            _values[stat] = (resetOldValue ? 0 : _values.GetValueOrDefault(stat)) + value;
        }
    }
}
