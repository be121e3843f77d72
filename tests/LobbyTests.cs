/*
 * Runs the mobile lobby end to end against the test server of the SceneTest base. Tests load the
 * Launcher scene and drive the lobby's state machine by firing its button and key events with Fsm.
 * They feed QR text through QrCamera, move money on the server with _server.Lobby.Deposit, and
 * poll with Until until a state, model value or scene appears. Each test starts from cleared saved
 * data. Most tests first reach the Ready state through ToReady, which logs in as guest and scans
 * referrer 1001.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LobbyTests : SceneTest
    {
        /// <summary>
        /// Frames are 0.1 s long. Each save clears a stored value, so no token, login or referrer
        /// from an earlier test carries over, and the global referrer starts at 0.
        /// </summary>
        public LobbyTests() : base(dt: 0.1f)
        {
            DataSaver.Save("", "Token", false);
            DataSaver.Save(false, "LoginDone", false);
            DataSaver.Save(0L, "ReferrerIdLast", false);
            DataSaver.Save(new List<long>(), "ReferrerAllIds", false);
            Settings.GlobalModel.Set("ReferrerId", 0L);
        }

        /// <summary>
        /// A fresh view is made on each use; it holds no state.
        /// </summary>
        private static DynamicModelView Model => new DynamicModelView();

        private class DynamicModelView
        {
            /// <summary>
            /// Reads any model value as text, so booleans compare as True or False; a missing value
            /// gives null.
            /// </summary>
            public string this[string key] => Settings.Model.Get<object>(key)?.ToString();
        }

        /// <summary>
        /// Null while there is no state machine yet.
        /// </summary>
        private static string State => Settings.Fsm?.CurrentStateName;

        /// <summary>
        /// The session token as a key string, which is the form the server's Deposit takes here.
        /// </summary>
        private static string Token => KeyGenUtils.ToKeyString(GlobalModelFields.Services.TokenService.Token);

        private static void Fsm(string name, object arg) => Settings.Fsm.Invoke(name, arg);

        /// <summary>
        /// Loading is not awaited; Until runs frames until the auth window state is reached.
        /// </summary>
        private void Launch()
        {
            SceneManager.LoadScene("Launcher");
            Assert.True(Until(() => State == "WindowAuth"));
        }

        /// <summary>
        /// Guest login leads to the QR scan. Typing the referrer before firing ScanQR makes the
        /// next camera read return it. Reaching Ready is not enough on its own: the wait also needs
        /// a pin code.
        /// </summary>
        private void ToReady(string referrer = "1001")
        {
            Launch();
            Fsm("OnBtn", "Guest");
            Assert.True(Until(() => State == "ScanQrRequiring"));
            QrCamera.Type(referrer);
            Fsm("OnBtn", "ScanQR");
            Assert.True(Until(() => State == "Ready" && !string.IsNullOrEmpty(Model["PinCode"])));
        }

        [Fact]
        public void LaunchReachesTheLobbyWithAPlayerName()
        {
            SceneManager.LoadScene("Launcher");
            // No button is pressed here, yet the lobby scene comes up.
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Mobile_Lobby"));
            // The default name is Player followed by five digits.
            Assert.Matches(@"^Player \d{5}$", Settings.GlobalModel.GetString("PlayerName"));
        }

        [Fact]
        public void InitShowsTheAuthWindowAndItsCountdownEntersAsGuest()
        {
            // A saved last referrer lets the auth window's countdown go on to Ready as a guest
            // with no scan.
            DataSaver.Save(1001L, "ReferrerIdLast", false);
            Launch();
            Assert.Equal("True", Model["WindowAuth"]);
            Assert.True(Until(() => State == "Ready"));
            Assert.Equal("1001", Model["ReferrerIdStr"]);
            Assert.True(GlobalModelFields.Services.TokenService.IsGuest());
        }

        [Fact]
        public void ResetPinGivesANewPinAndLocksItsButtonForFiveSeconds()
        {
            ToReady();
            var pin = Model["PinCode"];
            // A six-digit pin.
            Assert.Matches(@"^\d{6}$", pin);
            var reset = GameObject.Find("ResetPin");
            var button = reset.GetComponent<Button>();
            // Click returns whether the button accepted the click.
            Assert.True(Host.Click(reset));
            Assert.True(Until(() => Model["PinCode"] != pin));
            // Right after a reset the button refuses clicks.
            Assert.False(Host.Click(reset));
            // Still locked after 4 s and unlocked within 3 s more, so the lock ends between 4 and
            // 7 s.
            Assert.False(Until(() => button.interactable, 4));
            Assert.True(Until(() => button.interactable, 3));
            Assert.True(Host.Click(reset));
        }

        [Theory]
        [InlineData("not a code", "This QR code is not valid")]
        [InlineData(null, "No camera found")]
        public void ScanWithoutAReferrerShowsTheErrorAndReturns(string text, string error)
        {
            ToReady();
            // A null text makes the next read return null, which gives the camera error rather
            // than the invalid-code one.
            QrCamera.Type(text);
            Fsm("OnBtn", "ScanQR");
            Assert.True(Until(() => State == "ErrorMessage"));
            Assert.Equal(error, Model["ErrorText"]);
            // Ok returns to Ready and keeps the earlier referrer 1001.
            Fsm("OnBtn", "Ok");
            Assert.True(Until(() => State == "Ready"));
            Assert.Equal("1001", Model["ReferrerIdStr"]);
        }

        /// <summary>
        /// A short id and one beyond the 32-bit range; the server knows neither.
        /// </summary>
        [Theory]
        [InlineData("1234")]
        [InlineData("1000000000001")]
        public void AReferrerTheServerRefusesIsDroppedAfterItsError(string referrer)
        {
            Launch();
            Fsm("OnBtn", "Guest");
            Assert.True(Until(() => State == "ScanQrRequiring"));
            QrCamera.Type(referrer);
            Fsm("OnBtn", "ScanQR");
            Assert.True(Until(() => State == "ErrorMessage"));
            Assert.Equal("This referrer is not known", Model["ErrorText"]);
            // The refused id is not kept as the referrer.
            Assert.Equal(0, GlobalModelFields.ReferrerId);
            Fsm("OnBtn", "Ok");
            // Ok goes back to scanning, not to Ready, since no referrer is set.
            Assert.True(Until(() => State == "ScanQrRequiring"));
        }

        [Fact]
        public void SettingsTogglesAndCloseGoBack()
        {
            ToReady();
            // Starting values, so the test only checks that each toggle flips.
            var vibro = Settings.GlobalModel.GetBool("DisableVibro");
            var music = GlobalModelFields.Audio.MuteBgSound;
            Fsm("OnBtn", "SettingsButton");
            // As a guest, the settings window offers the login button.
            Assert.Equal(("Settings", "True", "True"), (State, Model["WindowSettings"], Model["LoginButtonVisible"]));
            Fsm("OnBtn", "Vibro");
            Fsm("OnBtn", "Music");
            Assert.Equal((!vibro, !music), (Settings.GlobalModel.GetBool("DisableVibro"), GlobalModelFields.Audio.MuteBgSound));
            Fsm("OnBtn", "Close");
            // Close returns to Ready and hides the window.
            Assert.Equal(("Ready", "False"), (State, Model["WindowSettings"]));
        }

        [Fact]
        public void PhoneAndOtpLoginChecksTheCodeAndRefusesARepeatedRegistration()
        {
            // The one-time code is read from console output, so the output is captured here.
            // Synchronized serializes writes from any thread, and finally restores the console.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                ToReady();
                // Seven random digits after +1555 give a number unlikely to be registered already.
                var phone = "+1555" + System.Random.Shared.Next(1000000, 9999999);
                var otp = Register(phone, output);
                // Types a wrong code: the first digit is swapped for another (0 becomes 1,
                // anything else becomes 0) and the rest are right, which must give Incorrect code.
                Fsm("OnClickKey", otp[0] == '0' ? "1" : "0");
                foreach (var digit in otp.Substring(1))
                {
                    Fsm("OnClickKey", digit.ToString());
                }
                Fsm("OnBtn", "ConfirmInputOtp");
                Assert.True(Until(() => Model["ErrorInputMessage"] == "Incorrect code"));

                // Kept to check that login replaces the state machine.
                var guestFsm = Settings.Fsm;
                Enter(otp);
                // The right code logs in, brings a new state machine to Ready and leaves guest
                // mode.
                Assert.True(Until(() => Settings.Fsm != guestFsm && State == "Ready"));
                Assert.False(GlobalModelFields.Services.TokenService.IsGuest());

                // Registering the same number again must be refused.
                Enter(Register(phone, output));
                Assert.True(Until(() => Model["ErrorInputMessage"] == "This phone number is already registered"));
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        /// <summary>
        /// Goes to Settings, then Login, types the number without its plus, confirms and waits for
        /// the Register state. It then returns the newest five-digit code printed for this phone.
        /// </summary>
        private string Register(string phone, StringWriter output)
        {
            Fsm("OnBtn", "SettingsButton");
            Fsm("OnBtn", "Login");
            Assert.True(Until(() => State == "GetOtpState"));
            foreach (var key in phone.Substring(1))
            {
                Fsm("OnClickKey", key.ToString());
            }
            Fsm("OnBtn", "ConfirmInputPhone");
            Assert.True(Until(() => State == "Register"));
            // In the interpolated pattern, \{phone} puts a backslash before the leading +, so it
            // matches a literal plus, and {{5}} becomes {5}. Last takes the newest code when the
            // number was registered twice.
            return Regex.Matches(output.ToString(), $@"OTP for \{phone}: (\d{{5}})").Last().Groups[1].Value;
        }

        /// <summary>
        /// Five backspaces clear a full five-digit entry before the code is typed.
        /// </summary>
        private void Enter(string otp)
        {
            for (var i = 0; i < 5; i++)
            {
                Fsm("OnClickKey", "{backspace}");
            }
            foreach (var digit in otp)
            {
                Fsm("OnClickKey", digit.ToString());
            }
            Fsm("OnBtn", "ConfirmInputOtp");
        }

        [Fact]
        public void BalancesListShowsTheWalletsAndPicksAReferrer()
        {
            ToReady();
            // Two wallets, with amounts in cents.
            _server.Lobby.Deposit(Token, 1001, 500);
            _server.Lobby.Deposit(Token, 2002, 300);
            Assert.True(Until(() => State == "BalanceChangedMessage"));
            // The later deposit's referrer becomes the current one.
            Assert.Equal(2002, GlobalModelFields.ReferrerId);
            Assert.Equal("Referrer 2002, balance 3.00", Model["BalanceChangedText"]);
            Fsm("OnBtn", "Ok");
            // After the message the all-balances button becomes visible.
            Assert.True(Until(() => State == "Ready" && Model["AllBalancesBtnVisible"] == "True"));
            Fsm("OnBtn", "AllBalances");
            var items = GameObject.Find("Content").GetComponentsInChildren<SolreTec.RocketGameMobile.MobileLobbyBalanceItem>();
            // Items are listed in the order 1001, 2002, each as its id and balance texts.
            Assert.Equal(new[] { "1001 5.00", "2002 3.00" }, items.Select(i => string.Join(" ", i.GetComponentsInChildren<TMP_Text>().Select(t => t.text))));
            // Clicking an item selects that referrer and shows its balance.
            Host.Click(items[0].gameObject);
            Assert.True(Until(() => State == "Ready"));
            Assert.Equal((1001L, "5.00"), (GlobalModelFields.ReferrerId, Model["SelectedBalanceText"]));
        }

        [Fact]
        public void PlayButtonFollowsTheBalance()
        {
            ToReady();
            var play = GameObject.Find("GameRocket").GetComponent<Button>();
            // Disabled at a zero balance.
            Assert.False(play.interactable);
            _server.Lobby.Deposit(Token, 1001, 100);
            Assert.True(Until(() => play.interactable));
            // Taking the 100 back disables the button again.
            _server.Lobby.Deposit(Token, 1001, -100);
            Assert.True(Until(() => !play.interactable));
        }

        [Fact]
        public void PlayButtonOpensTheGameWhoseLostBetTheLobbyShowsAfterItsButtonReturns()
        {
            ToReady();
            // Server settings under which the round must end with the bet lost.
            _server.Rocket.MaxCrashKf = 101;
            _server.Rocket.JackpotChance = 0;
            _server.Lobby.Deposit(Token, 1001, 300);
            Assert.True(Until(() => GameObject.Find("GameRocket").GetComponent<Button>().interactable));
            Host.Click(GameObject.Find("GameRocket"));
            // The scene switch happens on the click itself, with no wait.
            Assert.Equal("Mobile_Rocket", SceneManager.GetActiveScene().name);
            Assert.True(Until(() => Settings.Model.GetLong("P1BalanceReal") == 300 && GameObject.Find("MainButton").GetComponent<Button>().interactable));
            Host.Click(GameObject.Find("MainButton"));
            // The balance of 300 drops to 290 after the round; up to 20 s are allowed for it.
            Assert.True(Until(() => Settings.Model.GetLong("P1BalanceReal") == 290 && GameObject.Find("LobbyButton").GetComponent<Button>().interactable, 20));
            Host.Click(GameObject.Find("LobbyButton"));
            // Back in the lobby, the selected balance shows the 2.90 left.
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Mobile_Lobby" && Model["SelectedBalanceText"] == "2.90"));
        }

        [Fact]
        public void CashInAndCashOutAreNotified()
        {
            ToReady();
            // The first text under the notify object.
            var text = GameObject.Find("MessageNotify").GetComponentsInChildren<TMP_Text>()[0];
            _server.Lobby.Deposit(Token, 1001, 500);
            Assert.True(Until(() => text.text == "Cash in: 5.00"));
            _server.Lobby.Deposit(Token, 1001, -200);
            // A negative deposit shows as cash out of its absolute amount.
            Assert.True(Until(() => text.text == "Cash out: 2.00"));
        }

        [Fact]
        public void TooOldClientGoesToUpdate()
        {
            // A minimum version of 2.0 must send this client to the Update scene once it connects
            // after the scan.
            _server.Lobby.MinClientVersion = new Version(2, 0);
            Launch();
            Fsm("OnBtn", "Guest");
            Assert.True(Until(() => State == "ScanQrRequiring"));
            QrCamera.Type("1001");
            Fsm("OnBtn", "ScanQR");
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Update"));
        }

        [Fact]
        public void LostConnectionSetsLobbyDisconnect()
        {
            ToReady();
            // Stopping the server must show the disconnect within 12 s and then disable the pin
            // reset.
            _server.Dispose();
            Assert.True(Until(() => Model["LobbyDisconnect"] == "True", 12));
            Assert.True(Until(() => Model["BtnResetPinEnable"] == "False"));
        }
    }
}
