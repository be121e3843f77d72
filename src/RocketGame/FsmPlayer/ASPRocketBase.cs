/*
 * Base for per-player rocket FSM states. Each state builds helpers over the shared model for one
 * player index: cash, rocket state, main-button UI and a logger. Rocket actions go through the
 * RocketGameClient stored in the model. The status is polled every 0.05 s, and SetBetState is
 * called when betting opens. ASPRocketBetBase lets a bet state replace the inherited Enter with
 * its own while still reaching the base entry.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using RocketGame.Game;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGame.InternalRocket;
using ZalmeNo.Internal.Proto.Stellar;

namespace RocketGame.FsmPlayer
{
    public abstract class ASPRocketBase : FSMState
    {
        private PEventGameState _lastStatus;

        protected ASPRocketBase(int playerIndex, DynamicModel model) : base(model)
        {
            PlayerIndex = playerIndex;
            Cash = new RocketPlayerCash(playerIndex, model);
            Rocket = new RocketPlayerRocket(playerIndex, model);
            RocketWeb = new RocketPlayerWeb(playerIndex, model, Cash);
            Stats = new RocketPlayerStats(playerIndex);
            // Entry records the current status, so a status already present on entry is not
            // treated as a change.
            AddEnter(() => _lastStatus = Rocket.State.Status);
            AddLoop(CheckStatus, 0.05f);
        }

        protected int PlayerIndex { get; }
        protected RocketPlayerCash Cash { get; }
        protected RocketPlayerRocket Rocket { get; }
        protected RocketPlayerWeb RocketWeb { get; }
        protected RocketPlayerStats Stats { get; }

        protected AutoPlayData AutoPlayData
        {
            get => Model.Get<AutoPlayData>(Field("AutoPlayData"));
            set => Model.Set(Field("AutoPlayData"), value);
        }

        protected string Field(string name) => CommonUtils.Field(PlayerIndex, name);

        protected string Event(string name) => CommonUtils.Event(PlayerIndex, name);

        protected virtual void SetBetState()
        {
        }

        protected bool TryFindPlayerBet(out MwBet bet)
        {
            var state = Rocket.State;
            // Only this player's bet in the current round with no win yet matches, so a bet that
            // has already been taken is not found again.
            bet = state.Bets.FirstOrDefault(b => b.Place == PlayerIndex && b.Round == state.Round && b.Win == 0);
            return bet != null;
        }

        protected IObservable<MwResponse> Send(PRocketAction action, long bet = 0, long autoTakeKf = 0)
        {
            var client = Model.Get<RocketGameClient>("RocketGameClient");
            // Each response goes through ResponseHandle inside the Select, so it is handled only
            // when a caller subscribes to the returned sequence.
            return client.Request(action, PlayerIndex, bet, autoTakeKf).Select(res =>
            {
                client.ResponseHandle(res);
                return res;
            });
        }

        private void CheckStatus()
        {
            var status = Rocket.State.Status;
            if (status == _lastStatus)
            {
                return;
            }

            _lastStatus = status;
            if (status == PEventGameState.Bet)
            {
                SetBetState();
            }
        }
    }

    public abstract class ASPRocketBetBase : ASPRocketBase
    {
        protected ASPRocketBetBase(int playerIndex, DynamicModel model) : base(playerIndex, model)
        {
        }

        protected override void Enter() => EnterBet();

        protected abstract void EnterBet();

        /// <summary>
        /// EnterState reaches the base entry that Enter's override replaces, so a bet state can
        /// still record the status on entry.
        /// </summary>
        protected void EnterState() => base.Enter();
    }
}
