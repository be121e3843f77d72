/*
 * Runs the TestBots scene against the test server and checks the bots only through the log file
 * they write, whose path goes to them in the BotLogFile environment variable. The constructor
 * shortens the server's round timing and sets the shared variables. Each test sets its own
 * variables and calls PlayRounds, which loads the scene, waits for the first round, optionally
 * deposits, then waits for more rounds. Dispose clears every listed variable and deletes the log.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public sealed class TestBotsTests : SceneTest
    {
        /// <summary>
        /// Every variable a test may set, so Dispose can clear all of them and no value leaks into
        /// the next test.
        /// </summary>
        private static readonly string[] Variables = { "ServerHost", "ServerPort", "ServerTcpPort", "BotDevices", "BotPlayers", "BotWeb", "BotLogFile" };
        private readonly string _log = Path.GetTempFileName();

        public TestBotsTests() : base(timeout: 20)
        {
            // One-second bets and half-second pauses let several rounds finish within the timeout
            // given to the base constructor.
            _server.Rocket.BetSeconds = 1;
            _server.Rocket.PauseSeconds = 0.5;
            _server.Rocket.Growth = 1;
            _server.Rocket.MaxCrashKf = 300;
            Environment.SetEnvironmentVariable("BotDevices", "1");
            Environment.SetEnvironmentVariable("BotLogFile", _log);
            org.ElvoMex.Core.Settings.GlobalModel.Set("ReferrerId", 0L);
        }

        public override void Dispose()
        {
            base.Dispose();
            foreach (var name in Variables)
            {
                Environment.SetEnvironmentVariable(name, null);
            }
            File.Delete(_log);
        }

        private string[] Lines()
        {
            // FileShare.ReadWrite lets the log be read while the bots still hold it open for
            // writing.
            using var reader = new StreamReader(new FileStream(_log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            // RemoveEmptyEntries drops the empty piece that a trailing newline would leave.
            return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        private void PlayRounds(bool web, long deposit)
        {
            Environment.SetEnvironmentVariable("BotWeb", web.ToString());
            SceneManager.LoadScene("TestBots");
            WaitFor(() => Lines().Any(l => l.Contains(" Round=1 ")));
            if (deposit > 0)
            {
                // The deposit targets the token written on the log's first line, so it must run
                // after that line appears.
                _server.Deposit(Regex.Match(Lines()[0], "token=(\\w+)").Groups[1].Value, deposit);
            }
            // Four " Round=1 " lines must be logged before the test goes on.
            WaitFor(() => Lines().Count(l => l.Contains(" Round=1 ")) >= 4);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DeviceOfTwoPlayersPlaysRoundsFromBothPlacesAfterADeposit(bool web)
        {
            Environment.SetEnvironmentVariable("BotPlayers", "2");
            PlayRounds(web, 1000);
            // A Win or Lose line means at least one bet settled before the place checks below.
            WaitFor(() => Lines().Any(l => l.Contains(" Win=") || l.Contains(" Lose=")));
            WaitFor(() => Lines().Any(l => l.Contains("account=1") && l.Contains("place=2 Bet=10 [Balance=")));
            // Both places of account 1 must have placed a 10 bet, not just the second.
            Assert.Contains(Lines(), l => l.Contains("account=1") && l.Contains("place=1 Bet=10 [Balance="));
        }

        [Fact]
        public void DeviceWithoutBalanceLogsNoBet()
        {
            PlayRounds(false, 0);
            // Without a deposit the run gets through its rounds without any Bet line.
            Assert.DoesNotContain(Lines(), l => l.Contains(" Bet="));
        }
    }
}
