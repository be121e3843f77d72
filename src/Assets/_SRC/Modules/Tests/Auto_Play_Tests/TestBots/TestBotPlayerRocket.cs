/*
 * Bot player for the rocket game that drives its player FSM by pressing MainButton itself.
 * Game-state updates decide when to bet and when to take. Player-state updates draw a random take
 * multiplier for each bet and record bet, win, lose and round stats.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using RocketGame.FsmPlayer;
using RocketGame.Game;
using SolreTec.Common.GameComponents.BalanceOffsetLogic;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGame.InternalRocket;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.TestBots
{
    public class TestBotPlayerRocket : TestBotPlayer
    {
        /// <summary>
        /// Bounds for the random take Kf. Random.Next excludes the upper bound, so targets run from
        /// 110 to 299.
        /// </summary>
        private const int MinTakeKf = 110;
        private const int MaxTakeKf = 300;

        private readonly Random _random = new Random();
        private ulong _round;
        private long _takeKf;
        private bool _taking;

        public TestBotPlayerRocket(int place, DynamicModel model, ITestBotGameClient gameClient, FastLogger logger)
            : base(place, model, gameClient, logger)
        {
            model.Set(CommonUtils.FieldBalance(place, "BalanceOffsetStorage"), new BalanceOffsetStorage(model));
        }

        protected override FSM CreateFsm(int playerIndex, DynamicModel model)
        {
            var fsm = new FSM();
            fsm.Add(new SPRocketInit(playerIndex, model));
            fsm.Add(new SPRocketReady(playerIndex, model));
            fsm.Add(new SPRocketBet(playerIndex, model));
            fsm.Add(new SPRocketPlay(playerIndex, model));
            fsm.Add(new SPRocketWait(playerIndex, model));
            return fsm;
        }

        protected override string CollectCommonData()
        {
            return base.CollectCommonData() + $"[Round={_round}]";
        }

        protected override void PlayerStateUpdated(string newPlayerState)
        {
            var bet = Model.Get<MwBet>(CommonUtils.Field(PlayerIndex, "PilotBet"));
            switch (newPlayerState)
            {
                case "BetWait":
                    // A new target is drawn for each bet, and _taking is reset so the take can
                    // fire once in the coming round.
                    _takeKf = _random.Next(MinTakeKf, MaxTakeKf);
                    _taking = false;
                    break;
                case "Play":
                    Stats.AddStat("Bet", bet.Bet);
                    break;
                // A Wait with a positive win counts as a win; any other Wait counts the bet as
                // lost.
                case "Wait" when bet.Win > 0:
                    Stats.AddStat("Win", bet.Win);
                    break;
                case "Wait":
                    Stats.AddStat("Lose", bet.Bet);
                    break;
            }
        }

        public override void OnStateChanged(MwGameState state)
        {
            var rocket = (MwRocketState)state;
            // A round is counted once, when a non-None status first carries a new round number.
            if (rocket.Status != PEventGameState.None && rocket.Round != _round)
            {
                _round = rocket.Round;
                Stats.AddStat("Round", 1);
            }

            // Bet when the player FSM is in Ready and the game is in betting. Take once Kf reaches
            // the target: with a target of 150, the first update with Kf of 150 or more fires it.
            // _taking prevents a second take press while still in Play.
            var bet = _lastPlayerState == "Ready" && rocket.Status == PEventGameState.Bet;
            var take = _lastPlayerState == "Play" && !_taking && rocket.Kf >= _takeKf;
            if (bet || take)
            {
                _taking = take;
                Fsm.Invoke("OnBtn", "MainButton");
            }
        }
    }
}
