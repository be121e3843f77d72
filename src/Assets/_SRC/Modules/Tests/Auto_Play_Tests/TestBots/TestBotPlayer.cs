/*
 * An abstract automated player for auto-play tests. It owns one state machine, registers it in a
 * shared model, ticks it each frame and turns state changes and game events into stats. The
 * constructor creates a TestGameStats whose callback logs every added stat together with account,
 * token, place and balance. Init must be called afterwards to build the FSM, which subclasses
 * supply through CreateFsm. UpdateThis calls PlayerStateUpdated once for each change of the state
 * name. OnGameEvent counts only events for this bot's place.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using GameEvent = SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Common.Internal.Middleware;
using UnityEngine;

namespace SolreTec.TestBots {
    public abstract class TestBotPlayer : SimpleBehaviourTool {
        protected int PlayerIndex;
        protected string _lastPlayerState;

        protected FSM Fsm { get; private set; }
        protected DynamicModel Model { get; private set; }
        public GameStats.GameStats Stats;
        private FastLogger _logger;
        private ITestBotGameClient _gameClient;
        private int _place;
        public int Place { get => _place; }
        /// <summary>
        /// The model key is built from the place, so place 2 reads "P2BalanceReal"; a missing key
        /// reads as 0.
        /// </summary>
        public long BalanceReal => Model.GetLong(string.Format("P{0}BalanceReal", PlayerIndex), 0);

        public TestBotPlayer(int place, DynamicModel model, ITestBotGameClient gameClient, FastLogger logger) {
            Model = model;
            this._logger = logger;
            this._place = place;
            Stats = new TestGameStats(LogAction);
            // Registers the stats under "P{place}GameStats" so other readers of the model can find
            // this bot's counters.
            Model.Set(string.Format("P{0}GameStats", place), Stats);
            this._gameClient = gameClient;
            this.PlayerIndex = place;
        }

        public void Init() {
            InitFsm(_place, Model);
        }

        protected abstract FSM CreateFsm(int playerIndex, DynamicModel model);
        /// <summary>
        /// Removes this bot's earlier FSM from the shared "playerfsms" list before adding the new
        /// one, so calling this twice leaves one entry for the bot, not two.
        /// </summary>
        protected void InitFsm(int place, DynamicModel model) {
            var playerFsms = model.GetList<FSM>("playerfsms", new());
            playerFsms.Remove(Fsm);
            Fsm = null;
            Fsm = CreateFsm(place, model);
            Fsm.Name = string.Format("Player{0}", place);
            playerFsms.Add(Fsm);
            model.Set(CommonUtils.Field(place, "PlayerFsm"), Fsm);
            // The list is written with SilentSet, then Refresh is called on the same key, after
            // the list already holds the new FSM.
            model.SilentSet("playerfsms", playerFsms);
            model.Refresh("playerfsms");
            // Pending path actions are cleared and the FSM start is queued on this object's path
            // rather than run here.
            Path.StopPath();
            Path.Action(StartFsm);
        }
        private void LogAction(string key, long value) {
            _logger.Info(_gameClient.AccountId, _gameClient.TokenHex, PlayerIndex, key, value, CollectCommonData());
        }

        protected virtual string CollectCommonData() {
            return $"[Balance={BalanceReal}]";
        }

        private void StartFsm() {
            // Every FSM returned by CreateFsm needs a state named "Init".
            Fsm.Start("Init");
        }

        /// <summary>
        /// Order per tick: the FSM first, then this object's own DoUpdate, then the state-name
        /// check. A detected change clears the path and then notifies the subclass.
        /// </summary>
        public void UpdateThis(float time) {
            if (Fsm == null) {
                return;
            }
            
            Fsm.DoUpdate(time);
            DoUpdate(time);
            var stateName = Fsm.CurrentStateName;
            if (_lastPlayerState != stateName) {
                SetNewStateName(stateName);
            }
        }

        protected abstract void PlayerStateUpdated(string newPlayerState);
        
        public abstract void OnStateChanged(MwGameState state);

        public void OnGameEvent(MwGameEvent ev) {
            // Events for other places are ignored.
            if (ev.Place != PlayerIndex) {
                return;
            }
            
            switch (ev.Type) {
                case GameEvent.EGameEventType.Unknown:
                    break;
                case GameEvent.EGameEventType.CashIn:
                    Stats.AddStat("EventBalanceCashIn", 1, false);
                    Stats.AddStat("EventBalanceCashInSum", ev.Amount, false);
                    break;
                case GameEvent.EGameEventType.Jackpot:
                    Stats.AddStat("EventJackpot", 1, false);
                    Stats.AddStat("EventJackpotSum", ev.Amount, false);
                    break;
                case GameEvent.EGameEventType.FinalBonus:
                    Stats.AddStat("EventFinalBonus", 1, false);
                    Stats.AddStat("EventFinalBonusSum", ev.Amount, false);
                    break;
                case GameEvent.EGameEventType.CashOut:
                    Stats.AddStat("EventBalanceCashOut", 1, false);
                    // Cash-out amounts are summed as absolute values, so -500 and 500 both add
                    // 500.
                    Stats.AddStat("EventBalanceCashOutSum", System.Math.Abs(ev.Amount), false);
                    break;
                case GameEvent.EGameEventType.GlobalJackpot:
                    // A global jackpot is counted only when both the client id and the device id
                    // match this bot's client.
                    if (ev.ClientId == _gameClient.ClientId && ev.DeviceId == _gameClient.DeviceId) {
                        Stats.AddStat("EventJackpotGlobal", 1, false);
                        Stats.AddStat("EventJackpotGlobalSum", ev.Amount, false);
                    }
                    break;
            }
        }

        private void SetNewStateName(string stateName) {
            _lastPlayerState = stateName;
            // Pending path actions from the previous state are cleared before the subclass reacts
            // to the new one.
            Path.StopPath();
            
            PlayerStateUpdated(stateName);
        }
    }
}
