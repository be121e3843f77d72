/*
 * Drives the lobby's ready screen as one state of the lobby state machine. On entry it sends the
 * user to the balance check when no referrer is set; otherwise it shows the main window and
 * fetches the device's one-time pin. Two repeating loops keep the screen current: one refreshes
 * the button flags from the model, and one re-requests the pin. Both pin requests share the
 * _requestingProcess flag, which is set before sending and cleared in either callback. Both also
 * feed UpdatePin, which stores the returned pin or clears it.
 */
using System;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGameMobile._SRC.MobileLaunch.States;
using ZalmeNo.Internal.Proto.Stellar;
using UniRx;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile.Lobby
{
    public class SReadyLobbyM : BaseStateLobbyM
    {
        /// <summary>
        /// Time of the last manual pin reset. UpdateButtons keeps the reset button off until 5
        /// seconds have passed since then. The default DateTime.MinValue leaves the button enabled
        /// from the start.
        /// </summary>
        private DateTime _lastResetNewPin;
        /// <summary>
        /// True while a current-pin request is pending. RequestCurrentPin returns early while it is
        /// set, so the repeating loop does not stack requests.
        /// </summary>
        private bool _requestingProcess;
        /// <summary>
        /// Remaining pin lifetime, in milliseconds, below which RequestCurrentPin creates a new pin
        /// instead of fetching the current one.
        /// </summary>
        private const long TimeMlsForNewPin = 5 * 1000;
        
        public override string StateName => "Ready";

        public SReadyLobbyM()
        {
            AddEnter(Enter);
            AddExit(Exit);
            AddLoop(UpdateButtons, 1, 0.5f);
            AddLoop(RequestCurrentPin, 5, 1.5f);
            
            Bind<string>("OnBtn", OnBtn);
            Bind<string>("OnClickPlayGame", OnClickPlayGame);
        }
        
        private void Enter()
        {
            // Without a referrer this screen has no pin or balance to show, so control moves to
            // the balance check state.
            if (ReferrerUtils.ReferrerId == 0)
                Parent.Change("CheckBalance");
            else
            {
                Settings.GlobalModel.Set("FirstEntryComplete", true);
                Model.Set("WindowScanQrRequiring", false);
                Model.Set("WindowMain", true);
                // Cleared on entry so a flag left set from an earlier visit cannot block the first
                // fetch.
                _requestingProcess = false;
                RequestCurrentPin();
                UpdateButtons();
            }
        }
        
        private void Exit()
        {
        }

        private void OnBtn(string btn)
        {
            switch (btn)
            {
                case "ScanQR":
                    Parent.Change("ScanQr"); 
                    break;
                case "ResetPin":
                    // The time is stamped before UpdateButtons runs, so the reset button turns off
                    // at once and repeated taps within 5 seconds send no more create requests.
                    _lastResetNewPin = DateTime.Now;
                    UpdateButtons();
                    RequestNewPin();
                    break;
                case "AllBalances":
                    Parent.Change("AllBalances"); 
                    break;
                case "SettingsButton":
                    // The settings state reads this key on Close to come back here.
                    Model.Set("SettingsBackState", "Ready");
                    Parent.Change("Settings");
                    break;
            }
        }

        protected override void OnReferrerChanged(long refId)
        {
            base.OnReferrerChanged(refId);
            // Pin requests carry the current referrer id, so the pin is fetched again for the new
            // one.
            RequestCurrentPin();
        }

        private void UpdateButtons()
        {
            // Example: after a reset at t=0 the button stays off until t=5 s. It also stays off
            // whenever the updater has flagged LobbyDisconnect.
            Model.Set(Constants.BtnEnable("ResetPin"), (DateTime.Now.Subtract(_lastResetNewPin).TotalSeconds >= 5 && !Model.GetBool("LobbyDisconnect")));
            Model.Set(Constants.BtnEnable("AllBalances"), !Model.GetBool("LobbyDisconnect"));
            // MobileLobbyGameItem reads this flag, so games can only be launched while the real
            // balance is above zero.
            Model.Set("GamePlayBtnEnable", Model.GetLong("P1BalanceReal") > 0);
            Model.Set("AllBalancesBtnVisible", IsShowAllBalance);
        }
        
        private void OnClickPlayGame(string sceneName)
        {
            Log.Info("Start play game " + sceneName);
            SceneLogger.ChangeScene(sceneName);
        }

        #region Pin Code

        private void RequestCurrentPin()
        {
            // Skipped while a request is pending or the game client is offline; the loop tries
            // again on a later tick.
            if (_requestingProcess || !GameClient.Connected)
                return;

            // ExpiresAt is compared against Unix milliseconds. Example: 3000 ms left is below
            // 5000, so a new pin is created instead; a missing pin takes the same path.
            if (MobileOtp == null || MobileOtp.ExpiresAt - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() < TimeMlsForNewPin)
            {
                RequestNewPin();
                return;
            }

            _requestingProcess = true;
            
            // Sent with an empty PMobileOTP, whereas RequestNewPin sets Create. Both responses go
            // through UpdatePin.
            var request = new MwRequest
            {
                Module = PModule.PGamesUnknownOrAll,
                PlayersCount = new PPlayersCount { PlayerCount = 1 },
                MobileOtp = new PMobileOTP(),
                Referrer = GlobalModelFields.ReferrerId
            };

            // Results are moved to the main thread before they touch the model. Both callbacks
            // clear the pending flag so a later loop tick can request again.
            LobbyClient.Request(request)
                .ObserveOnMainThread()
                .Subscribe(res =>
                {
                    _requestingProcess = false;
                    UpdatePin(res);
                }, error =>
                {
                    _requestingProcess = false;
                    Log.Error(error);
                });
        }
        
        private void RequestNewPin()
        {
            // Sets the pending flag without checking it, so a reset tap goes out even while a
            // refresh is pending.
            _requestingProcess = true;
            
            var request = new MwRequest
            {
                Module = PModule.PGamesUnknownOrAll,
                PlayersCount = new PPlayersCount { PlayerCount = 1 },
                MobileOtp = new PMobileOTP { Create = true },
                Referrer = GlobalModelFields.ReferrerId
            };

            LobbyClient.Request(request)
                .ObserveOnMainThread()
                .Subscribe(res =>
                {
                    _requestingProcess = false;
                    UpdatePin(res);
                }, error =>
                {
                    _requestingProcess = false;
                    Log.Error(error);
                });
        }

        private void UpdatePin(MwResponse res)
        {
            // A response without a device pin sets MobileOtp to null, which makes the next
            // RequestCurrentPin call create a new pin.
            if (res.Device?.Otp != null)
            {
                MobileOtp = res.Device.Otp;
            }
            else
            {
                MobileOtp = null;
                Log.Error($"Pin is not found in {res}");
            }
        }

        #endregion
    }
}
