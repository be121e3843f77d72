/*
 * Lobby state-machine state for the sign-in choice window. Entering clears the phone and OTP
 * inputs, shows the window and starts a countdown. Each loop tick lowers the countdown and
 * refreshes the translated message, and when it runs out the player enters as guest. The Login
 * button records this state as AuthBackState before moving to GetOtpState, so that state's Back
 * button can return here.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Auth;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGameMobile.Lobby;
using SolreTec.RocketGameMobile._SRC.MobileLobby.Internal;
using ZalmeNo.Internal.Proto;
using UnityEngine;

namespace SolreTec.RocketGameMobile._SRC.MobileLaunch.States
{
    public class SMobileAuthWindow : BaseStateLobbyM
    {
        public override string StateName { get; } = "WindowAuth";
        
        /// <summary>
        /// Ticks left before automatic guest entry; EnterThis resets it to 10, so the tenth loop
        /// tick after entering calls EnterAsGuest.
        /// </summary>
        private int _timeToAutoStart = 10;
        
        private string _windowField = "WindowAuth";

        public SMobileAuthWindow()
        {
            AddEnter(EnterThis);
            AddExit(ExitThis);
            AddLoop(AutoStartTimerTick, 1, 1);
            Bind<string>("OnBtn", OnBtn);
        }

        private void EnterThis()
        {
            Model.Set("InputPhone", "");
            Model.Set("InputOtp", "");
            
            Model.Set(_windowField, true);
            _timeToAutoStart = 10;
            ApplyTimer();
        }

        private void AutoStartTimerTick()
        {
            _timeToAutoStart--;
            if (_timeToAutoStart <= 0)
            {
                EnterAsGuest();
            }
            else
            {
                ApplyTimer();
            }
        }

        private void OnBtn(string btn)
        {
            switch (btn)
            {
                case "Guest": EnterAsGuest(); break;
                case "Login":
                    Model.Set("AuthBackState", StateName);
                    Parent.Change("GetOtpState", false);
                    break;
            }
        }
        
        private void ExitThis()
        {
            Model.Set(_windowField, false);
        }

        /// <summary>
        /// Both the Guest button and the countdown use this, so both paths mark LoginDone false
        /// before switching to Ready.
        /// </summary>
        private void EnterAsGuest()
        {
            DataSaver.Save(false, "LoginDone", false);
            Parent.Change("Ready", false);
        }
        
        private void ApplyTimer()
        {
            Model.Set("AutoGuestMessage", Text.Get("app.rocket_mobile.launch.auto_login", _timeToAutoStart));
        }
    }
}
