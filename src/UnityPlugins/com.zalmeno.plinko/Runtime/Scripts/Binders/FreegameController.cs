/*
 * Plays queued free-game drops. A looping path waits 0.6 s; then, while FreeGamesDisplay is above
 * zero, it takes the next DropData from the model queue, lowers the counter by one and hands the
 * drop to the game logic. It also watches the dropped-ball list and fires FSMStopFreeGames once
 * the last free ball is gone and no free games remain. Paths do not advance while the game is
 * paused.
 */
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using SolreTec.Plinko.Data;
using SolreTec.Plinko.Views.Balls;
using UnityEngine;

namespace SolreTec.Plinko {
    public class FreegameController : Binder {
        public Queue<DropData> FreeDropQueue {
            get => Model.Get("FreeGamesQueue", new Queue<DropData>());
            set => Model.Set("FreeGamesQueue", value);
        }

        public PlinkoGameLogic Logic => Model.Get<PlinkoGameLogic>("GameLogicInstance");

        private int _lastCount;

        protected override void BindOnStart() {
            AutoBind<List<PlinkoBall>>("OnDroppedBallsListChanged", CheckList);
            Path.StopPath();
            Path.Loop = true;
            Path.Wait(0.6f).
            Action(DropCheck);
        }

        private void CheckList(List<PlinkoBall> list) {
            var freeBalls = list.Count(x => x.DropData.FreeBall);
            // The _lastCount > 0 check makes this fire only on the change from some free balls to
            // none, not on every list with no free balls.
            if (freeBalls <= 0 && _lastCount > 0 && Model.GetInt("FreeGamesDisplay") <= 0) {
                Fsm.Invoke("FSMStopFreeGames");
            }
            
            _lastCount = freeBalls;
        }

        private void DropCheck() {
            if (Model.GetInt("FreeGamesDisplay") > 0) {
                // Dequeue throws on an empty queue, so the queue must hold at least as many drops
                // as the counter says.
                var data = FreeDropQueue.Dequeue();
                Model.Dec("FreeGamesDisplay", 1);
                Logic.NewFromData(data);
            }
        }

        protected override void Update() {
            if (Model.GetBool("IsGamePaused")) {
                return;
            }
            
            UpdatePaths(Time.deltaTime);
        }
    }
}
