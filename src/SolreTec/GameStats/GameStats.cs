/*
 * Declares overridable stat and timed-action recording methods whose base implementations do
 * nothing.
 */
namespace SolreTec.GameStats
{
    public class GameStats
    {
        public virtual void AddStat(string stat, long value, bool resetOldValue = false)
        {
        }

        public virtual void AddTimedAction(string stat, string action, long value = 0, bool resetOldValue = false, bool isNotResetTimer = false)
        {
        }
    }
}
