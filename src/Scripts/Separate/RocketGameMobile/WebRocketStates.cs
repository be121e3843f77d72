/*
 * Web versions of the rocket player states. From Ready, a press with enough balance goes to
 * BetWait while the round takes bets, and otherwise to WaitNextRound. WaitNextRound reserves the
 * bet as a slot-1 balance offset and waits. From there the player cancels back to Ready, or is
 * sent back when the real balance drops below the bet. It also moves to BetWait when the bet phase
 * starts, or jumps to Play if a bet turns up during play. The states drive the main button, lobby
 * button and auto-settings flags shared through the model.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools.Internal;
using RocketGame;
using RocketGame.FsmPlayer;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGameMobile
{
    public abstract class ASPRocketBaseWeb : ASPRocketBase
    {
        public ASPRocketBaseWeb(int playerIndex, DynamicModel model) : base(playerIndex, model) { }
    }
    
    public class SPRocketBetWeb : SPRocketBet
    {
        public SPRocketBetWeb(int playerIndex, DynamicModel model) : base(playerIndex, model)
        {
            AddExit(Exit);
            AddLoop(CheckCancelBets, 0.1f);
        }
        
        public override void Enter()
        {
            base.Enter();
            
            // Auto settings are locked for the bet phase and unlocked again in Exit.
            Model.Set(Field("AutoSettingsButtonDisable"), true);

            // Clears this player's slot-1 offset, which WaitNextRound reserves on entry.
            Cash.BalanceOffsetStorage.Reset(1, PlayerIndex);
            
            RocketWeb.IsNextRoundAutoBet = false;
            Model.Set("ReadyStatusText", Text.Get("app.game.state.ready"));
            RocketWeb.SetMainButtonText(Text.Get("app.rocket_mobile.btn.cancel"));
            // Runs once on entry so the button state is right before the first loop tick.
            CheckCancelBets();
        }

        public void Exit()
        {
            Model.Set(Field("AutoSettingsButtonDisable"), false);
            RocketWeb.SetMainButtonText(Text.Get("app.rocket_mobile.btn.play"));
            RocketWeb.SetActiveMainButton(false);
        }
        
        void CheckCancelBets()
        {
            // The main button stays usable only while this player's slot-3 offset is exactly zero.
            RocketWeb.SetActiveMainButton(
                Cash.BalanceOffsetStorage.GetBalanceOffset(3, PlayerIndex) == 0L);
        }
    }
    
    public class SPRocketPlayWeb : SPRocketPlay
    {
        public SPRocketPlayWeb(int playerIndex, DynamicModel model) : base(playerIndex, model)
        {
            AddExit(Exit);
        }
        
        /// <summary>
        /// Button and flag changes come before base.Enter. Exit restores the lobby button and text
        /// grab and hides the main button.
        /// </summary>
        protected override void Enter()
        {
            RocketWeb.SetMainButtonText(Text.Get("app.rocket_mobile.btn.play"));
            RocketWeb.SetActiveMainButton(true);
            Model.Set("BtnLobbyButtonEnable", false);
            Settings.Model.Set("TextGrabEnable", true);
            
            base.Enter();
        }

        private void Exit()
        {
            Model.Set("BtnLobbyButtonEnable", true);
            Settings.Model.Set("TextGrabEnable", false);
            RocketWeb.SetActiveMainButton(false);
        }
    }
    
    public class SPRocketReadyWeb : SPRocketReady
    {
        public SPRocketReadyWeb(int playerIndex, DynamicModel model) : base(playerIndex, model)
        {
            AddExit(ExitThis);
            AddLoop(RefreshButtons, 0.5f, 0.1f);
        }
        
        /// <summary>
        /// Unlocks auto settings and the lobby button, hides the player's bet and clears the
        /// next-round auto bet flag, all before the base Ready logic runs.
        /// </summary>
        protected override void Enter()
        {
            Model.Set(Field("AutoSettingsButtonDisable"), false);
            Model.Set("BtnLobbyButtonEnable", true);
            Settings.Invoke(Event("HidePlayerBet"));
            RocketWeb.IsNextRoundAutoBet = false;
            
            base.Enter();
        }

        /// <summary>
        /// No delay between bet step changes in this variant.
        /// </summary>
        protected override int BetChangeDelayMls => 0;

        protected override void SetReadyState()
        {
            base.SetReadyState();
            
            RocketWeb.SetMainButtonText(Text.Get("app.rocket_mobile.btn.play"));
            RocketWeb.UpdateMainButtonAvailable();
            RocketWeb.UpdateBetButtonsAvailable();
        }

        protected override void ChangeBetIndex(bool isUp)
        {
            base.ChangeBetIndex(isUp);
            
            RocketWeb.UpdateMainButtonAvailable();
            RocketWeb.UpdateBetButtonsAvailable();
        }

        protected void ExitThis()
        {
            RocketWeb.DisableBetButtonsAvailable();
            RocketWeb.SetActiveMainButton(false);
        }

        void RefreshButtons()
        {
            RocketWeb.UpdateMainButtonAvailable();
            RocketWeb.UpdateBetButtonsAvailable();
        }

        //когда игрок нажимает кнопку, если другие не сделали ставку - он делает её, но передвигают на след.
        protected override void StartBet()
        {
            // Stops on insufficient balance. Otherwise lobby and auto settings are locked, and the
            // next state is chosen from the current round status.
            if (!CheckAvailableBalance(Cash.Bet, "Balance"))
                return;
            
            Model.Set("BtnLobbyButtonEnable", false);
            Model.Set(Field("AutoSettingsButtonDisable"), true);
            Parent.Change(Rocket.State.Status == PEventGameState.Bet ? "BetWait" : "WaitNextRound");
        }
    }

    public class SPRocketWaitNextRoundWeb : ASPRocketBase
    {
        public override string StateName => "WaitNextRound";
        public SPRocketWaitNextRoundWeb(int playerIndex, DynamicModel model) : base(playerIndex, model)
        {
            AddEnter(EnterThis);
            AddLoop(CheckBalance, 0.02f);
            AddLoop(CheckBet, 0.2f);
            Bind<string>("OnBtn", OnBtn);
        }

        private void EnterThis()
        {
            // Reserves the bet by lowering the slot-1 offset by Cash.Bet. Each exit this class
            // triggers, other than to BetWait, clears it with Reset.
            Cash.BalanceOffsetStorage.ChangeBalanceOffset(1, -Cash.Bet, PlayerIndex, false);
            Rocket.Status = EPilotPlayerStateType.WaitPlay;
 
            Model.Set("ReadyStatusText", Text.Get("app.rocket_mobile.wait_next_round"));
            RocketWeb.SetMainButtonText(Text.Get("app.rocket_mobile.btn.cancel"));
            RocketWeb.SetActiveMainButton(true);
        }

        public void OnBtn(string btn)
        {
            // Only the MainButton event cancels; other button names are ignored.
            if (btn == "MainButton")
            {
                Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                ReturnToReady();
            }
        }
        
        public void CheckBet()
        {
            // Checked only while the round is playing. A bet found for this player clears the
            // reservation, is logged, becomes PilotBet and moves the state to Play.
            if (Rocket.State.Status != PEventGameState.Play)
                return;
            
            if (TryFindPlayerBet(out var bet))
            {
                Cash.BalanceOffsetStorage.Reset(1, PlayerIndex);

                Stats.Log.Warn($"Found un-status bet {bet}");
                Rocket.PilotBet = bet;
                Parent.Change("Play");
            }
        }

        private void CheckBalance()
        {
            // Rechecked in a fast loop. For example, with a bet of 100 and a real balance of 80,
            // the reservation is cleared and the player returns to Ready.
            if (Cash.BalanceReal < Cash.Bet)
            {
                //если баланс выдал деньги после запуска игры или перепутали местами статусы
                ReturnToReady();
            }
        }
        
        protected override void SetBetState()
        {
            if (Cash.BalanceReal < Cash.Bet) //если баланс выдал деньги после запуска игры или перепутали местами статусы
            {
                ReturnToReady();
                return;
            }
            
            //на автоматразмещении делаем ставку с баланса
            RocketWeb.IsNextRoundAutoBet = true;
            Parent.Change("BetWait");
        }
        
        private void ReturnToReady()
        {
            Cash.BalanceOffsetStorage.Reset(1, PlayerIndex);
            AutoPlayData = null;
            Parent.Change("Ready");
        }
    }
    
    public class SPRocketWaitWeb : ASPRocketBaseWeb
    {
        public override string StateName => "Wait";

        public SPRocketWaitWeb(int playerIndex, DynamicModel model) : base(playerIndex, model)
        {
            AddEnter(EnterThis);
        }

        protected void EnterThis()
        {
            // Wait is passed straight through to Ready on entry.
            Parent.Change("Ready");
        }
    }
}
