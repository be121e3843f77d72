/*
 * State for typing a phone number and requesting an OTP. Enter shows the window and fills the
 * input with the default start phone when it is empty. An on-screen keypad edits the text through
 * OnClickKey, and a periodic CheckCanSend loop enables the confirm button and shows the cooldown
 * left. GetOtp validates the number and sends it; on reply it sets the next-send time and either
 * moves to Register or shows an error. Back returns to the state named in AuthBackState,
 * defaulting to WindowAuth, and Close goes to Ready.
 */
using System;
using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using SolreTec.Common.Auth;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGameMobile.Lobby;
using ZalmeNo.Internal.Proto;
using UniRx;
using UnityEngine;

namespace SolreTec.RocketGameMobile._SRC.MobileLaunch.States
{
    public class SMobileLaunchGetOtp : FSMState
    {
        public override string StateName { get; } = "GetOtpState";
        
        /// <summary>
        /// This is the earliest moment another OTP may be requested. The default DateTime lies in
        /// the past, so the first send is allowed at once.
        /// </summary>
        private DateTime _timeNextOtp;

        private string _windowField = "WindowPhoneInput";
        
        public SMobileLaunchGetOtp()
        {
            AddEnter(Enter);
            AddExit(Exit);
            AddLoop(CheckCanSend, 0.2f);
            Bind<string>("OnBtn", OnBtn);
            Bind<string>("OnClickKey", OnClickKey);
        }
        
        private void Enter()
        {
            Model.Set(_windowField, true);
            
            UpdatePlaceHolder();

            if (string.IsNullOrEmpty(Model.GetString("InputPhone")))
            {
                Model.Set("InputPhone", AuthService.Instance.GetDefaultStartPhone());
            }

            CheckCanSend();
        }

        private void CheckCanSend()
        {
            bool isAvailable = _timeNextOtp <= DateTime.Now;
            // Remaining seconds are rounded up with a floor of 1: with 4.3 s left, (int)5.3 gives
            // 5.
            string messageAvailable =
                isAvailable ? "" : Text.Get("app.rocket_mobile.launch.errors.otp_not_available", (int)Mathf.Max(1, ((float)_timeNextOtp.Subtract(DateTime.Now).TotalSeconds + 1)));
            Model.Set("SendOtpMessage", messageAvailable);
            // At least ten characters are needed, for example a plus sign followed by nine digits.
            Model.Set("BtnConfirmInputPhoneEnable", Model.GetString("InputPhone").Length > 9 &&
                                                    isAvailable);
        }

        private void OnBtn(string btn)
        {
            switch (btn)
            {
                case "ConfirmInputPhone":
                    GetOtp();
                    break;
                case "Back":
                    Parent.Change(Model.GetString("AuthBackState", "WindowAuth"), false);
                    break;
                case "Close":
                    Parent.Change("Ready", false);
                    break;
            }
        }

        private void OnClickKey(string input)
        {
            string text = Model.GetString("InputPhone", AuthService.Instance.GetDefaultStartPhone());
            switch (input)
            {
                // A plus sign is accepted only as the first character.
                case "+":
                    if (text.Length == 0)
                        text += input;
                    break;
                case "{backspace}":
                    string defaultText = AuthService.Instance.GetDefaultStartPhone();
                    // When the text is exactly as long as the default prefix it is reset to that
                    // prefix, so backspace cannot shorten it below that length.
                    if (defaultText.Length == text.Length)
                    {
                        text = defaultText;
                    }
                    else if (text.Length >= 1)
                    {
                        text = text.Remove(text.Length - 1);
                    }
                    
                    if (text.Length == 0)
                    {
                        text = "";
                    }
                    break;
                default:
                    // A first digit on an empty field gets a leading plus. Digits are appended
                    // while the text is at most 15 characters long, so it stops at 16.
                    if (text.Length == 0)
                    {
                        text = "+";
                    }

                    if (text.Length <= 15)
                    {
                        text += input;
                    }

                    break;
            }

            Model.Set("InputPhone", text);
            // The check runs again right away, so the confirm button follows the edit without
            // waiting for the loop.
            CheckCanSend();
            UpdatePlaceHolder();
        }

        private void UpdatePlaceHolder()
        {
        }

        private void GetOtp()
        {
            Model.Set("ErrorInputMessage", "");
            string phone = Model.Get("InputPhone", "");
            if (!AuthService.Instance.IsValidPhoneFormat(phone))
            {
                Log.Error($"Phone {phone} incorrect");
                Model.Set("ErrorInputMessage", Text.Get("app.rocket_mobile.launch.errors.incorrect_phone"));
            }
            else
            {
                Model.Set("WaitWindow", true);
                // A successful send blocks resending for 60 seconds and a failed one for 10. Both
                // the cooldown and WaitWindow are set inside the callbacks, which run on the main
                // thread.
                AuthService.Instance.SendOTP(phone)
                    .ObserveOnMainThread()
                    .Subscribe(res =>
                            {
                                _timeNextOtp = DateTime.Now.AddSeconds(60);
                                
                                Parent.Change("Register", false);
                                Model.EventManager.Invoke("OnMessageNotify", 1, Text.Get("app.rocket_mobile.launch.success_sent_otp"));
                                Model.Set("WaitWindow", false);
                            },
                            err =>
                            {
                                _timeNextOtp = DateTime.Now.AddSeconds(10);
                                
                                Model.Set("WaitWindow", false);
                                Model.Set("ErrorInputMessage", Text.Get("app.rocket_mobile.launch.errors.sms_sent_error"));
                                Log.Error(err);
                            });
            }
        }

        private void Exit()
        {
            Model.Set("ErrorInputMessage", "");
            Model.Set(_windowField, false);
        }
    }
}
