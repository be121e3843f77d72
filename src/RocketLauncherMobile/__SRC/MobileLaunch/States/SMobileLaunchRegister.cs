/*
 * State for entering the five-digit OTP and finishing registration. Enter clears the input, shows
 * the window and fills in a DebugOTP value when the model holds one. The keypad edits the code
 * through OnClickKey, which also drives the confirm button and the placeholder. Login checks the
 * length and sends the phone, code and a device key through AuthService. On success it logs in
 * with the returned token, shows a notice and moves to Ready; on failure it shows an error chosen
 * from the message. Back returns to GetOtpState and Close goes to Ready.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common;
using SolreTec.Common.Auth;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGameMobile.Lobby;
using UniRx;
using UnityEngine;

namespace SolreTec.RocketGameMobile._SRC.MobileLaunch.States
{
    public class SMobileLaunchRegister : FSMState
    {
        public override string StateName { get; } = "Register";
        
        private string _windowField = "WindowOtpInput";
        /// <summary>
        /// This is read from the model on every access, with null as the fallback when there is no
        /// GameClient entry.
        /// </summary>
        protected IGameClientMainRequester GameClient => Model.Get<IGameClientMainRequester>("GameClient", null);

        public SMobileLaunchRegister()
        {
            AddEnter(Enter);
            AddExit(Exit);
            Bind<string>("OnBtn", OnBtn);
            Bind<string>("OnClickKey", OnClickKey);
        }
        
        private void Enter()
        {
            Model.Set("InputOtp", "");
            
            Model.Set(_windowField, true);
            
            // Any non-null DebugOTP, even an empty one, replaces the cleared input.
            if (Model.GetString("DebugOTP") != null)
            {
                Model.Set("InputOtp", Model.GetString("DebugOTP"));
            }
            
            UpdatePlaceHolder();
        }

        private void OnBtn(string btn)
        {
            switch (btn)
            {
                case "ConfirmInputOtp":
                    Login();
                    break;
                case "Back":
                    Parent.Change("GetOtpState", false);
                    break;
                case "Close":
                    Parent.Change("Ready", false);
                    break;
            }
        }

        private void OnClickKey(string input)
        {
            string text = Model.GetString("InputOtp", "");
            // Backspace on an empty code does nothing. Other keys append only while fewer than
            // five characters are present, so the code never exceeds five.
            if (input == "{backspace}")
            {
                if (text.Length >= 1)
                {
                    text = text.Remove(text.Length - 1);
                }
            }
            else if (text.Length < 5)
            {
                text += input;
            }

            Model.Set("InputOtp", text);
            // Confirm is enabled only at exactly five characters, which matches the length check
            // in Login.
            Model.Set("BtnConfirmInputOtpEnable", text.Length == 5);
            UpdatePlaceHolder();
        }

        private void UpdatePlaceHolder()
        {
            Model.Set("OtpPlaceholderEnable", string.IsNullOrEmpty(Model.GetString("InputOtp", "")));
        }

        private void Login()
        {
            Model.Set("ErrorInputMessage", "");
            string otp = Model.Get<string>("InputOtp", "");
            // The logged boolean is true when the length is not five; empty input also ends up
            // here.
            if (string.IsNullOrEmpty(otp) || otp.Length != 5)
            {
                Log.Error($"Otp incorrect {otp?.Length != 5}");
                Model.Set("ErrorInputMessage", Text.Get("app.rocket_mobile.launch.errors.incorrect_otp_length"));
            }
            else
            {
                
                string phone = Model.Get<string>("InputPhone", "");
                // The device key bytes are copied into a ByteString and turned into the key string
                // that is sent with the registration.
                string key = KeyGenUtils.ToKeyString(ByteString.CopyFrom(KeyUtils.GetDeviceKey()));
                Model.Set("WaitWindow", true);
                AuthService.Instance.RegisterWithOTP(phone, otp, key)
                    .ObserveOnMainThread()
                    .Subscribe(
                        res =>
                        {
                            GlobalModelFields.Services.TokenService.Login(res.token);
                            Model.Set("WaitWindow", false);
                            Model.EventManager.Invoke("OnMessageNotify", 1, Text.Get("app.rocket_mobile.launch.success_registration"));
                            Parent.Change("Ready", false);
                        },
                        err =>
                        {
                            Log.Error(err);
                            string txt;
                            // A message containing 409 selects the already-registered text; any
                            // other failure is shown as an incorrect code.
                            if (err.Message.Contains("409"))
                            {
                                txt = Text.Get("app.rocket_mobile.launch.errors.already_register");
                            }
                            else
                            {
                                txt = Text.Get("app.rocket_mobile.launch.errors.incorrect_otp");
                            }

                            // WaitWindow is cleared on both the success path and the error path.
                            Model.Set("WaitWindow", false);
                            Model.Set("ErrorInputMessage", txt);
                        }
                    );
            }
        }

        private void Exit()
        {
            Model.Set("ErrorInputMessage", "");
            Model.Set(_windowField, false);
        }
    }
}
