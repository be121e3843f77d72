/*
 * Runs the rocket crash game's Mobile and Web scenes against the in-process server, with short bet
 * and pause windows and jackpots off unless a test turns them on. Tests read two finite-state
 * machines: the main one in Settings.Fsm for the round, and the player's, stored in the model as
 * P1PlayerFsm. They drive the player either by clicking MainButton once it is interactable or by
 * invoking OnBtn directly. Most tests set the server's crash multiplier range before waiting on
 * states, so rounds end where the asserts expect. The asserts expect a bet of 10 units per round,
 * as 1000 deposited turns into 990 once play starts.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Internal;
using org.ElvoMex.Tools;
using RocketGame.Game;
using SolreTec.Common.Internal.Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public sealed class RocketTests : SceneTest
    {
        public RocketTests()
        {
            // Server timing is set before the scene loads, so the client's first round already
            // uses these values.
            _server.Rocket.BetSeconds = 1;
            _server.Rocket.PauseSeconds = 0.5;
            _server.Rocket.Growth = 1;
            _server.Rocket.JackpotChance = 0;
            Settings.GlobalModel.Set("ReferrerId", 0L);
            SceneManager.LoadScene("Mobile_Rocket");
        }

        private static string TokenHex => KeyGenUtils.ToKeyString(GlobalModelFields.Services.TokenService.Token);
        /// <summary>
        /// Null until the player FSM is in the model, so waits on it simply keep running until
        /// then.
        /// </summary>
        private string PlayerState => Settings.Model.Get<org.ElvoMex.Core.FiniteStateMachine.FSM>("P1PlayerFsm")?.CurrentStateName;
        private static string MainState => Settings.Fsm?.CurrentStateName;

        private void Click(string name)
        {
            // The comparison with true turns a missing button into false, so the wait continues
            // until the button exists and can be clicked.
            WaitFor(() => GameObject.Find(name)?.GetComponent<UnityEngine.UI.Button>().interactable == true);
            Host.Click(GameObject.Find(name));
        }

        /// <summary>
        /// Deposits 1000, waits until both machines are Ready and then bets. After the bet, the
        /// real balance must be 990 plus any jackpot, e.g. 5991 when the jackpot is 5001.
        /// </summary>
        private void BetAndWaitPlay(long jackpot = 0)
        {
            _server.Deposit(TokenHex, 1000);
            WaitFor(() => Settings.Model.GetLong("P1BalanceReal") == 1000 && MainState == "Ready" && PlayerState == "Ready");
            Click("MainButton");
            WaitFor(() => PlayerState == "Play");
            Assert.Equal(990 + jackpot, Settings.Model.GetLong("P1BalanceReal"));
        }

        [Fact]
        public void MainFsmFollowsTheRounds()
        {
            // A range of 150 to 150 fixes the crash point, so the round must end showing "Crashed
            // at x1.50".
            _server.Rocket.MinCrashKf = _server.Rocket.MaxCrashKf = 150;
            WaitFor(() => MainState == "Ready");
            WaitFor(() => MainState == "Play" || MainState == "PlayTurbo");
            WaitFor(() => MainState == "Lose");
            Assert.Equal("Crashed at x1.50", Settings.Model.GetString("KfText"));
            WaitFor(() => MainState == "Ready");
        }

        [Theory]
        [InlineData("Mobile_Rocket")]
        [InlineData("Web_Rocket")]
        public void BetTakenAtTheMultiplierIsPaid(string scene)
        {
            // The constructor has already loaded Mobile_Rocket, so the host is reset before the
            // scene under test is loaded.
            Host.Reset();
            SceneManager.LoadScene(scene);
            _server.Rocket.MinCrashKf = _server.Rocket.MaxCrashKf;
            BetAndWaitPlay();
            Click("MainButton");
            WaitFor(() => PlayerState == "Ready");
            var bet = Settings.Model.Get<MwBet>("P1PilotBet");
            Assert.True(bet.TakeKf >= 100);
            // The win is the 10 bet times TakeKf over 100 in integer division, e.g. TakeKf 150
            // pays 15.
            Assert.Equal(10 * bet.TakeKf / 100, bet.Win);
            Assert.Equal(990 + bet.Win, Settings.Model.GetLong("P1BalanceReal"));
            // A further click while the round runs moves the player to WaitNextRound, which stakes
            // another 10, so the balance settles at 980 plus the win.
            Click("MainButton");
            Assert.Equal("WaitNextRound", PlayerState);
            WaitFor(() => Settings.Model.GetLong("P1BalanceReal") == 980 + bet.Win);
        }

        [Fact]
        public void BetIsLostOnACrash()
        {
            _server.Rocket.MinCrashKf = _server.Rocket.MaxCrashKf = 100;
            _server.Deposit(TokenHex, 1000);
            // Waits for a crashed round first, so the bet is placed in a fresh Ready window; with
            // crash fixed at 100, that bet is lost and 990 remains.
            WaitFor(() => Settings.Model.GetLong("P1BalanceReal") == 1000 && MainState == "Lose");
            WaitFor(() => MainState == "Ready");
            Click("MainButton");
            WaitFor(() => MainState == "Lose");
            WaitFor(() => PlayerState == "Ready");
            Assert.Equal(0, Settings.Model.Get<MwBet>("P1PilotBet").Win);
            Assert.Equal(990, Settings.Model.GetLong("P1BalanceReal"));
        }

        [Fact]
        public void CancelFromWaitNextRoundRestoresTheBalance()
        {
            // A high minimum crash keeps the round going, so a click during Play only queues a bet
            // for the next round, and the shown balance drops to 990.
            _server.Rocket.MinCrashKf = 1000;
            _server.Deposit(TokenHex, 1000);
            WaitFor(() => Settings.Model.GetLong("P1BalanceReal") == 1000 && MainState == "Play");
            Click("MainButton");
            Assert.Equal("WaitNextRound", PlayerState);
            WaitFor(() => Settings.Model.GetLong("P1Balance") == 990);
            // Clicking again cancels the queued bet and restores the shown balance to 1000.
            Click("MainButton");
            Assert.Equal("Ready", PlayerState);
            Assert.Equal(1000, Settings.Model.GetLong("P1Balance"));
        }

        [Fact]
        public void BetChangesUpAndDown()
        {
            WaitFor(() => PlayerState == "Ready");
            Settings.Fsm.Invoke("OnBtn", "BetUp");
            // One step up takes the bet from 10 to 20, shown as "Bet 0.20".
            Assert.Equal(20, Settings.Model.GetLong("P1Bet"));
            Assert.Equal("Bet 0.20", GameObject.Find("BetText").GetComponent<TMPro.TMP_Text>().text);
            Settings.Fsm.Invoke("OnBtn", "BetDown");
            Assert.Equal(10, Settings.Model.GetLong("P1Bet"));
        }

        [Fact]
        public void BetWithoutBalanceStaysInReady()
        {
            WaitFor(() => MainState == "Ready" && PlayerState == "Ready");
            // With no balance the button refuses the click, and invoking OnBtn directly must still
            // leave the player in Ready with the refusal text.
            Assert.False(Host.Click(GameObject.Find("MainButton")));
            Settings.Fsm.Invoke("OnBtn", "MainButton");
            Assert.Equal("Ready", PlayerState);
            Assert.Equal("Not enough balance", Settings.Model.GetString("ReadyStatusText"));
        }

        [Fact]
        public void GameBlocksAndResumesAtTheNextBetWindow()
        {
            WaitFor(() => MainState == "Ready");
            // Maintenance on the server moves the main machine to GameBlocked with its window and
            // message; clearing it returns to Ready and hides the window.
            _server.Rocket.Maintenance = true;
            WaitFor(() => MainState == "GameBlocked");
            Assert.True(Settings.Model.GetBool("GameBlockedWindow"));
            Assert.Equal("The game is under maintenance", Settings.GlobalModel.GetString("GameBlockedMessage"));
            _server.Rocket.Maintenance = false;
            WaitFor(() => MainState == "Ready");
            Assert.False(Settings.Model.GetBool("GameBlockedWindow"));
        }

        [Fact]
        public void PlayerViewsAndSettingsWindowAreJoined()
        {
            WaitFor(() => PlayerState == "Ready" && GameObject.Find("MainButton")?.transform.parent.name == "Ready");
            // Find sees only active objects, so these nulls show the Play and Place views are not
            // active while the player is in Ready.
            Assert.Null(GameObject.Find("Play"));
            Assert.Null(GameObject.Find("Place"));
            Assert.NotNull(GameObject.Find("BalanceText"));
            Host.Click(GameObject.Find("SettingsButton"));
            Assert.NotNull(GameObject.Find("SoundButton"));
            Host.Click(GameObject.Find("CloseButton"));
            Assert.Null(GameObject.Find("SoundButton"));
        }

        [Theory]
        [InlineData("Mobile_Rocket")]
        [InlineData("Web_Rocket")]
        public void JackpotsReachTheViewsAndABetWinsOne(string scene)
        {
            Host.Reset();
            SceneManager.LoadScene(scene);
            // Waits for the EmptySpace object to be gone before reading the jackpot panels.
            WaitFor(() => GameObject.Find("EmptySpace") == null);
            Assert.NotNull(GameObject.Find("JpSmallBar"));
            Assert.Equal("Major", JackpotText(2, 0));
            Assert.Equal("Min bet 1.00", JackpotText(2, 2));
            Assert.False(GameObject.Find("Jackpot1").transform.GetChild(0).GetChild(2).gameObject.activeSelf);

            // With jackpot chance 1 the bet wins one jackpot, adding 5001 to the balance, shown as
            // "Jackpot 50.01", and the panels then read 50.00 and 500.01.
            _server.Rocket.JackpotChance = 1;
            BetAndWaitPlay(5001);
            WaitFor(() => GameObject.Find("JpText").GetComponent<TMPro.TMP_Text>().text == "Jackpot 50.01");
            WaitFor(() => JackpotText(1, 1) == "50.00" && JackpotText(2, 1) == "500.01");
        }

        /// <summary>
        /// Text of the given child under the first child of Jackpot{order}.
        /// </summary>
        private static string JackpotText(int order, int child) =>
            GameObject.Find($"Jackpot{order}").transform.GetChild(0).GetChild(child).GetComponent<TMPro.TMP_Text>().text;
    }
}
