/*
 * Central plinko logic. It keeps the gate values in step with goals from the server, starts a
 * pooled ball for each win or loss by picking a target nail and asking the pathfinder for a route,
 * and drives the player UI state. A win goes to a random bonus gate, to a gate chosen by index, or
 * to the gate whose true value matches. A loss goes to a nail that has an out-of-board neighbour
 * below it. In free games every gate shows rarity 2 and its queued value; leaving free games
 * restores the last server goals.
 */
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using SolreTec.ObjectPool;
using SolreTec.Plinko.Data;
using SolreTec.Plinko.Views.Balls;
using SolreTec.Plinko.Views.Gates;
using SolreTec.Plinko.Views.GridObjects;
using ZalmeNo.Internal.Proto.Stellar;
using UnityEngine;

namespace SolreTec.Plinko {

    public class PlinkoGameLogic : Binder {
        [SerializeField] private PlinkoBall _ballPrefab;
        [SerializeField] private Transform _ballsParent;
        
        [Space]
        [SerializeField] private PlinkoPathfinder _pathfinder;
        
        [SerializeField] private AimBallController _aimBall;

        [Space]
        [SerializeField] private PlinkoGate[] _gates;
        [SerializeField] private PlinkoGate[] _bonusGates;
        [HideInInspector]
        public List<PPlinkoGoal> lastGoals;

        private GameObjectPool<PlinkoBall> _ballPool;

        /// <summary>
        /// Maps a gate's true value to a gate that holds it. It is rebuilt by SetLastKFsToGates;
        /// when two gates share a value, TryAdd keeps the first one.
        /// </summary>
        private readonly Dictionary<ulong, PlinkoGate> _kfToGate = new();

        public PlinkoGameLogic() {
            AddAwake(AwakeThis);
        }

        private void AwakeThis() {
            _ballPool = new GameObjectPool<PlinkoBall>(_ballPrefab, _ballsParent);
            _ballPool.PreloadAsync(5, 5);
        }

        protected override void BindOnStart() {
            AutoBind("BetWin", NewWin);
            AutoBind("BetLose", NewLose);
            AutoBind<List<PlinkoBall>>("OnDroppedBallsListChanged", BallListChanged);
            AutoBind<bool>("OnIsFreeGameModeChanged", OnFreeGameSwitch);

            foreach (var gate in _bonusGates) {
                // Bonus gates are flagged once at start; NewWin picks one of them at random for
                // bonus drops.
                gate.BonusGate = true;
            }
        }

        private void BallListChanged(List<PlinkoBall> list) {
            StateCheck();
        }

        private void OnFreeGameSwitch(bool freeGame) {
            if (freeGame) {
                var dropQueue = Model.Get("FreeGamesQueue", new Queue<DropData>());
                // Every gate gets rarity 2 in free-game mode, whether or not a queued drop targets
                // it.
                for (var i = 0; i < _gates.Length; i++) {
                    _gates[i].TrueRarity = 2;
                    
                    // The queue is walked front to back, so the earliest drop aimed at gate i sets
                    // its value. A gate with no queued drop keeps its current value.
                    foreach (var data in dropQueue) {
                        if (data.TargetGateID != i) {
                            continue;
                        }

                        _gates[i].TrueKF = data.TargetKF;
                        break;
                    }
                }
            } else {
                SetLastKFsToGates();
            }
            
            // Gates redraw once, after all values are set.
            Model.EventManager.Invoke("RedrawGates");
        }

        public void ReceiveNewGoals(IList<PPlinkoGoal> input) {
            lastGoals = new List<PPlinkoGoal>(input);
            lastGoals.RemoveAt(0); // first is empty as ball starts from top
            // Expects one goal fewer than there are gates: with 9 gates, 9 input goals become 8
            // after the removal. A mismatch is only logged.
            if (lastGoals.Count != _gates.Length - 1) {
                Log.Error($"Amount of input KFs ({lastGoals.Count}) not equal to amount of gates ({_gates.Length - 1}). This should not happen.");
            }
            SetLastKFsToGates();
        }

        public void SetLastKFsToGates() {
            // After the first input goal is dropped, goal i+1 lands on gate i. Take caps the count
            // at the gate number; with fewer goals, the trailing gates keep their old values.
            var ordered = lastGoals.Take(_gates.Length).ToArray();
            _kfToGate.Clear();
            for (int i = 0; i < ordered.Length; i++) {
                _gates[i].TrueKF = (ulong)ordered[i].Kf;
                _gates[i].TrueRarity = PlinkoGate.GateEventToRarity(ordered[i].Event);
                _kfToGate.TryAdd((ulong)ordered[i].Kf, _gates[i]);
            }
        }

        public void NewFromData(DropData data) {
            if (data.State == DropData.BallTypes.Lose) {
                NewLose(data);
            } else {
                NewWin(data);
            }
        }

        public void NewWin() {
            NewWin(Model.Get<DropData>("PlinkoBallDropData"));
        }

        public void NewWin(DropData data) {
            PlinkoGate gate;

            if (data.State == DropData.BallTypes.Bonus) {
                gate = _bonusGates[Random.Range(0, _bonusGates.Length)];
            } else if (data.TargetGateID > -1) {
                gate = _gates[data.TargetGateID];
                gate.RedrawNextKF();
            } else if (!_kfToGate.TryGetValue(data.TargetKF, out gate)) {
                Log.Error($"NO GATE with target kf ({(data.TargetKF * 0.01):F2}) FOUND! " +
                          $"Forced to change one of the gate\'s values.");
                gate = _gates[Random.Range(0, _gates.Length)];
                gate.DisplayKF = data.TargetKF;
                gate.Redraw();
            }

            // The route runs from the nail the aim ball drops onto to the chosen gate's related
            // nail.
            SendNewBall(_aimBall.DropBall(), gate.RelatedNail, data);
        }

        public void NewLose() {
            NewLose(Model.Get<DropData>("PlinkoBallDropData"));
        }

        public void NewLose(DropData data) {
            var dic = Model.Get<Dictionary<Vector2Int, GridNail>>("NailDictionary");
            var itemList = new List<GridNail>();
            foreach (var item in dic.Values) {
                //from top row
                if (item.Position.y < 2) {
                    continue;
                }
                
                // The Near indexer throws if a nail lacks a BottomRight or BottomLeft link, so
                // every nail from row 2 down needs both.
                if (item.Near[PathfinderItem.Directions.BottomRight].Type == PathfinderItem.Types.Out ||
                    item.Near[PathfinderItem.Directions.BottomLeft].Type == PathfinderItem.Types.Out) {
                    itemList.Add(item);
                }
            }

            // Needs at least one candidate nail; Random.Range(0, n) with ints picks an index from
            // 0 to n-1.
            var end = itemList[Random.Range(0, itemList.Count)];
            var start = _aimBall.DropBall();
            SendNewBall(start, end, data);
        }

        private void SendNewBall(GridNail start, GridNail end, DropData data) {
            var ball = _ballPool.Rent();
            ball.SetDataPath(data, _pathfinder.FindPath(start, end));
            // The path is set before BeginDrop, and the ball starts from the aim ball's current
            // world pose.
            ball.BeginDrop(_aimBall.Ball.position, _aimBall.Ball.rotation, 0f);
        }

        public void AddWinAmount(ulong win) {
            if (win == 0) {
                return;
            }
            
            // Each win restarts the 2 s timer, so wins close together add into one shown sum: 100
            // then 50 within 2 s shows 150, and it clears 2 s after the last win.
            CancelInvoke(nameof(ClearWin));
            Invoke(nameof(ClearWin), 2f);
            Model.Set("PlayerUIState", PlayerUIStates.Win);
            Model.Set("WinAmount", Model.Get<ulong>("WinAmount") + win);
            Model.EventManager.Invoke("UI_ShowWinSum", Model.Get<ulong>("WinAmount"), 2f, 0.25f);
        }

        private void ClearWin() {
            Model.Set("WinAmount", (ulong)0);
            // After clearing, the UI goes back to in-game while balls remain or free-game mode is
            // on; otherwise it goes to idle.
            if (Model.Get<List<PlinkoBall>>("DroppedBallsList").Count > 0 || Model.GetBool("IsFreeGameMode")) {
                Model.Set("PlayerUIState", PlayerUIStates.InGame);
            } else {
                Model.Set("PlayerUIState", PlayerUIStates.None);
            }
        }

        public void TrySetNewLoseState() {
            // A loss never replaces a win that is still showing.
            if (Model.Get("PlayerUIState", PlayerUIStates.None) == PlayerUIStates.Win) {
                return;
            }

            Model.Set("PlayerUIState", PlayerUIStates.Lose);
            // The loss state shows for 1 s before StateCheck settles it, and each new loss
            // restarts that second.
            CancelInvoke(nameof(StateCheck));
            Invoke(nameof(StateCheck), 1f);
        }

        /// <summary>
        /// Transitions: Lose becomes InGame or None depending on balls; InGame with no balls
        /// becomes None; None with balls becomes InGame. Win is left unchanged.
        /// </summary>
        private void StateCheck() {
            var hasBalls = Model.Get<List<PlinkoBall>>("DroppedBallsList").Count > 0 || Model.GetBool("IsFreeGameMode");
            var state = Model.Get("PlayerUIState", PlayerUIStates.None);
            if (state == PlayerUIStates.Lose) {
                state = hasBalls ? PlayerUIStates.InGame : PlayerUIStates.None;
            } else if (state == PlayerUIStates.InGame && !hasBalls) {
                state = PlayerUIStates.None;
            } else if (state == PlayerUIStates.None && hasBalls) {
                state = PlayerUIStates.InGame;
            }
            Model.Set("PlayerUIState", state);
        }

        private void StopResume() {
            bool value = Model.GetBool("IsGamePaused");
            Model.Set("IsGamePaused", !value);
        }
    }
}
