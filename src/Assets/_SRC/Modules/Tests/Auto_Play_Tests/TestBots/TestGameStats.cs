/*
 * A GameStats subclass that reports every added stat and timed action to a callback before storing
 * it through the base class. Timed actions are reported under a joined key, so stat "Bet" with
 * action "Start" is reported as "Bet_Start".
 */
using System;
using UnityEngine;

namespace SolreTec.TestBots {
    public class TestGameStats : global::SolreTec.GameStats.GameStats {
        private Action<string, long> _addCallback;

        public TestGameStats(Action<string, long> addCallback) {
            _addCallback = addCallback;
        }

        public override void AddStat(string stat, long value, bool resetOldValue = false) {
            _addCallback?.Invoke(stat, value);
            base.AddStat(stat, value, resetOldValue);
        }

        public override void AddTimedAction(string stat, string action, long value = 0, bool resetOldValue = false, bool isNotResetTimer = false) {
            _addCallback?.Invoke(stat + "_" + action, value);
            base.AddTimedAction(stat, action, value, resetOldValue, isNotResetTimer);
        }
    }
}
