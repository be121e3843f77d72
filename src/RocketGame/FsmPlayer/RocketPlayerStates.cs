/*
 * Per-player rocket states, cycling Init, Ready, BetWait, Play, Wait, then back to Ready. Init
 * waits until the game has a status. Ready picks a bet size, toggles auto-take and starts a bet
 * during betting. BetWait reserves the stake as a balance offset, sends the bet and can cancel it.
 * Play lets the player take and watches for the outcome, and Wait returns to Ready when betting
 * reopens.
 */
using System;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Translation;
using ZalmeNo.Internal.Proto.Stellar;

namespace RocketGame.FsmPlayer
{
    public class SPRocketInit : ASPRocketBase
    {
        public override string StateName => "Init";

        public SPRocketInit(int playerIndex, DynamicModel model) : base(playerIndex, model)
        {
            AddLoop(CheckState, 0.1f);
        }

        private void CheckState()
        {
            if (Rocket.State.Status != PEventGameState.None)
            {
                Parent.Change("Ready");
            }
        }
    }

    public class SPRocketReady : ASPRocketBase
    {
        public static readonly long[] Bets = { 10, 20, 50, 100, 200, 500, 1000 };
        private const long AutoTakeKf = 200;

        private DateTime _lastBetChange;

        public override string StateName => "Ready";

        public SPRocketReady(int playerIndex, DynamicModel model) : base(playerIndex, model)
        {
            Bind<string>("OnBtn", OnBtn);
        }

        protected virtual int BetChangeDelayMls => 200;

        protected override void Enter()
        {
            base.Enter();
            Model.Set("ReadyStatusText", Text.Get("app.game.state.ready"));
            SetReadyState();
        }

        protected virtual void SetReadyState()
        {
            Rocket.Status = EPilotPlayerStateType.Ready;
            // The bet is read from the stored BetIndex each time Ready is entered, so the chosen
            // size carries over between rounds.
            Cash.Bet = Bets[Model.GetInt(Field("BetIndex"))];
        }

        protected virtual void ChangeBetIndex(bool isUp)
        {
            // Steps the index by one and clamps it to 0..6; for example, BetUp at index 6 stays at
            // 6 and the bet stays 1000.
            var index = Math.Clamp(Model.GetInt(Field("BetIndex")) + (isUp ? 1 : -1), 0, Bets.Length - 1);
            Model.Set(Field("BetIndex"), index);
            Cash.Bet = Bets[index];
        }

        protected virtual void StartBet()
        {
            // The balance check runs only during betting, so a press outside betting does nothing
            // and shows no message.
            if (Rocket.State.Status == PEventGameState.Bet && CheckAvailableBalance(Cash.Bet, "BalanceReal"))
            {
                Parent.Change("BetWait");
            }
        }

        protected bool CheckAvailableBalance(long amount, string field)
        {
            if (Model.GetLong(Field(field)) >= amount)
            {
                return true;
            }

            Model.Set("ReadyStatusText", Text.Get("app.game.not_enough_balance"));
            return false;
        }

        private void OnBtn(string btn)
        {
            if (btn == "MainButton")
            {
                StartBet();
            }
            else if ((btn == "BetUp" || btn == "BetDown") && (DateTime.Now - _lastBetChange).TotalMilliseconds >= BetChangeDelayMls)
            {
                _lastBetChange = DateTime.Now;
                ChangeBetIndex(btn == "BetUp");
            }
            else if (btn == "Auto")
            {
                // Auto is a toggle: it creates auto-play data with take Kf 200 when none exists
                // and clears it otherwise.
                AutoPlayData = AutoPlayData == null ? new AutoPlayData { TakeKf = AutoTakeKf } : null;
                Model.Set(Field("AutoSettingsWindow"), AutoPlayData != null);
            }
        }
    }

    public class SPRocketBet : ASPRocketBetBase
    {
        /// <summary>
        /// Passed to both ChangeBalanceOffset and Reset, so the reset clears the same offset that
        /// the bet set.
        /// </summary>
        private const int RequestOffset = 3;

        private bool _accepted;

        public override string StateName => "BetWait";

        public SPRocketBet(int playerIndex, DynamicModel model) : base(playerIndex, model)
        {
            AddLoop(CheckRound, 0.05f);
            Bind<string>("OnBtn", OnBtn);
        }

        protected override void EnterBet() => Enter();

        public new virtual void Enter()
        {
            EnterState();
            _accepted = false;
            Rocket.Status = EPilotPlayerStateType.Bet;
            // The stake is applied as a negative offset before sending; a successful response or
            // an error resets it.
            Cash.BalanceOffsetStorage.ChangeBalanceOffset(RequestOffset, -Cash.Bet, PlayerIndex, false);
            Send(PRocketAction.Bet, Cash.Bet, AutoPlayData?.TakeKf ?? 0).Subscribe(_ =>
            {
                Cash.BalanceOffsetStorage.Reset(RequestOffset, PlayerIndex);
                _accepted = true;
            }, OnError);
        }

        private void OnBtn(string btn)
        {
            // Cancel is allowed only after the bet was accepted and while betting is open.
            // _accepted is cleared first, so repeated presses send a single cancel.
            if (btn != "MainButton" || !_accepted || Rocket.State.Status != PEventGameState.Bet)
            {
                return;
            }

            _accepted = false;
            Send(PRocketAction.Cancel).Subscribe(_ => Parent.Change("Ready"), OnError);
        }

        private void CheckRound()
        {
            // Moves to Play once the game has left betting and this player's open bet appears in
            // the bet list.
            if (_accepted && Rocket.State.Status != PEventGameState.Bet && TryFindPlayerBet(out var bet))
            {
                Rocket.PilotBet = bet;
                Parent.Change("Play");
            }
        }

        private void OnError(Exception error)
        {
            // On failure the offset is undone and the player returns to Ready. The error text is
            // set after the change, so Ready's entry text doesn't overwrite it.
            Cash.BalanceOffsetStorage.Reset(RequestOffset, PlayerIndex);
            Stats.Log.Warn($"Bet failed: {error.Message}");
            Parent.Change("Ready");
            Model.Set("ReadyStatusText", error.Message);
        }
    }

    public class SPRocketPlay : ASPRocketBase
    {
        public override string StateName => "Play";

        public SPRocketPlay(int playerIndex, DynamicModel model) : base(playerIndex, model)
        {
            AddLoop(CheckRound, 0.05f);
            Bind<string>("OnBtn", OnBtn);
        }

        protected override void Enter()
        {
            base.Enter();
            Rocket.Status = EPilotPlayerStateType.Play;
        }

        private void OnBtn(string btn)
        {
            if (btn == "MainButton" && Rocket.State.Status == PEventGameState.Play)
            {
                // After a successful take, the round is checked immediately instead of waiting for
                // the next loop tick.
                Send(PRocketAction.Take).Subscribe(_ => CheckRound(), error => Stats.Log.Warn($"Take failed: {error.Message}"));
            }
        }

        private void CheckRound()
        {
            // Needed because the take callback can arrive after the state has already left Play.
            if (Parent.CurrentStateName != StateName)
            {
                return;
            }

            var bet = Rocket.State.Bets.Find(b => b.Place == PlayerIndex && b.Round == Rocket.State.Round);
            if (bet == null)
            {
                // With no bet for this round, the player returns to Ready only once a new betting
                // phase has begun.
                if (Rocket.State.Status == PEventGameState.Bet)
                {
                    Parent.Change("Ready");
                }

                return;
            }

            Rocket.PilotBet = bet;
            // The round ends for this player when the bet has a win or the game leaves Play; with
            // no win, it counts as a loss.
            if (bet.Win > 0 || Rocket.State.Status != PEventGameState.Play)
            {
                Rocket.Status = bet.Win > 0 ? EPilotPlayerStateType.Win : EPilotPlayerStateType.Lose;
                Parent.Change("Wait");
            }
        }
    }

    public class SPRocketWait : ASPRocketBase
    {
        public override string StateName => "Wait";

        public SPRocketWait(int playerIndex, DynamicModel model) : base(playerIndex, model)
        {
        }

        protected override void SetBetState()
        {
            // Wait leaves only when the base status polling sees betting open again.
            Parent.Change("Ready");
        }
    }
}
