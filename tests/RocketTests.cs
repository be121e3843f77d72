using System;
using System.Threading;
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
    public sealed class RocketTests : IDisposable
    {
        private readonly GameServer.Server _server = new GameServer.Server(0, 0);

        public RocketTests()
        {
            Host.Reset();
            _server.Start();
            _server.Rocket.BetSeconds = 1;
            _server.Rocket.PauseSeconds = 0.5;
            _server.Rocket.Growth = 1;
            Environment.SetEnvironmentVariable("ServerHost", _server.Host);
            Environment.SetEnvironmentVariable("ServerPort", _server.Port.ToString());
            Environment.SetEnvironmentVariable("ServerTcpPort", _server.TcpPort.ToString());
            Example.Scenes.Scenes.RegisterAll();
            SceneManager.LoadScene("Mobile_Rocket");
        }

        public void Dispose()
        {
            Host.Reset();
            _server.Dispose();
        }

        private static string TokenHex => KeyGenUtils.ToKeyString(GlobalModelFields.Services.TokenService.Token);
        private string PlayerState => Settings.Model.Get<org.ElvoMex.Core.FiniteStateMachine.FSM>("P1PlayerFsm")?.CurrentStateName;
        private static string MainState => Settings.Fsm?.CurrentStateName;

        private void Until(Func<bool> done, double seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!done() && DateTime.UtcNow < until)
            {
                Host.Frame(0.02f);
                Thread.Sleep(10);
            }

            Assert.True(done());
        }

        private void Click(string name)
        {
            Until(() => GameObject.Find(name).GetComponent<UnityEngine.UI.Button>().interactable);
            Host.Click(GameObject.Find(name));
        }

        private void BetAndWaitPlay()
        {
            _server.Deposit(TokenHex, 1000);
            Until(() => Settings.Model.GetLong("P1BalanceReal") == 1000 && MainState == "Ready" && PlayerState == "Ready");
            Click("MainButton");
            Until(() => PlayerState == "Play");
            Assert.Equal(990, Settings.Model.GetLong("P1BalanceReal"));
        }

        [Fact]
        public void MainFsmFollowsTheRounds()
        {
            Until(() => MainState == "Ready");
            Until(() => MainState == "Play" || MainState == "PlayTurbo");
            Until(() => MainState == "Lose");
            Assert.StartsWith("Crashed at x", Settings.Model.GetString("KfText"));
            Until(() => MainState == "Ready");
        }

        [Theory]
        [InlineData("Mobile_Rocket")]
        [InlineData("Web_Rocket")]
        public void BetTakenAtTheMultiplierIsPaid(string scene)
        {
            Host.Reset();
            SceneManager.LoadScene(scene);
            _server.Rocket.MinCrashKf = 1000;
            BetAndWaitPlay();
            Click("MainButton");
            Until(() => PlayerState == "Ready");
            var bet = Settings.Model.Get<MwBet>("P1PilotBet");
            Assert.True(bet.TakeKf >= 100);
            Assert.Equal(10 * bet.TakeKf / 100, bet.Win);
            Assert.Equal(990 + bet.Win, Settings.Model.GetLong("P1BalanceReal"));
        }

        [Fact]
        public void BetIsLostOnACrash()
        {
            _server.Rocket.MaxCrashKf = 150;
            BetAndWaitPlay();
            Until(() => MainState == "Lose");
            Until(() => PlayerState == "Ready");
            Assert.Equal(0, Settings.Model.Get<MwBet>("P1PilotBet").Win);
            Assert.Equal(990, Settings.Model.GetLong("P1BalanceReal"));
        }

        [Fact]
        public void CancelFromWaitNextRoundRestoresTheBalance()
        {
            _server.Rocket.MinCrashKf = 1000;
            _server.Deposit(TokenHex, 1000);
            Until(() => Settings.Model.GetLong("P1BalanceReal") == 1000 && MainState == "Play");
            Click("MainButton");
            Assert.Equal("WaitNextRound", PlayerState);
            Until(() => Settings.Model.GetLong("P1Balance") == 990);
            Click("MainButton");
            Assert.Equal("Ready", PlayerState);
            Assert.Equal(1000, Settings.Model.GetLong("P1Balance"));
        }

        [Fact]
        public void BetChangesUpAndDown()
        {
            Until(() => PlayerState == "Ready");
            Settings.Fsm.Invoke("OnBtn", "BetUp");
            Assert.Equal(20, Settings.Model.GetLong("P1Bet"));
            Assert.Equal("Bet 0.20", GameObject.Find("BetText").GetComponent<TMPro.TMP_Text>().text);
            Settings.Fsm.Invoke("OnBtn", "BetDown");
            Assert.Equal(10, Settings.Model.GetLong("P1Bet"));
        }

        [Fact]
        public void BetWithoutBalanceStaysInReady()
        {
            Until(() => MainState == "Ready" && PlayerState == "Ready");
            Assert.False(Host.Click(GameObject.Find("MainButton")));
            Settings.Fsm.Invoke("OnBtn", "MainButton");
            Assert.Equal("Ready", PlayerState);
            Assert.Equal("Not enough balance", Settings.Model.GetString("ReadyStatusText"));
        }

        [Fact]
        public void GameBlocksAndResumesAtTheNextBetWindow()
        {
            Until(() => MainState == "Ready");
            _server.Rocket.Maintenance = true;
            Until(() => MainState == "GameBlocked");
            Assert.True(Settings.Model.GetBool("GameBlockedWindow"));
            _server.Rocket.Maintenance = false;
            Until(() => MainState == "Ready");
            Assert.False(Settings.Model.GetBool("GameBlockedWindow"));
        }

        [Fact]
        public void JackpotsReachTheViews()
        {
            Until(() => GameObject.Find("EmptySpace") == null);
            Assert.NotNull(GameObject.Find("JpSmallBar"));
            Assert.Equal("Major", GameObject.Find("Jackpot2").transform.GetChild(0).GetChild(0).GetComponent<TMPro.TMP_Text>().text);
            Assert.Equal("Min bet 1.00", GameObject.Find("Jackpot2").transform.GetChild(0).GetChild(2).GetComponent<TMPro.TMP_Text>().text);
            Assert.False(GameObject.Find("Jackpot1").transform.GetChild(0).GetChild(2).gameObject.activeSelf);
        }
    }
}
