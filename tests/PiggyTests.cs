/*
 * Drives the Piggy scene with Space-key hits against the in-process server set up by SceneTest,
 * then checks balances, model events and views. A typical test loads the scene, deposits through
 * the server and waits for the model's real balance to match. It binds listeners to named model
 * events before acting, so every event raised during the action is collected. HitUntil keeps
 * hitting until a collected bet event meets a condition, and the roll arrays are handed to the
 * server beforehand to steer the results. Every wait here is bounded by summed frame time rather
 * than wall time, because the base is built with gameTime set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Tools;
using SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Piggy.Base;
using SolreTec.Piggy.Views;
using SolreTec.Piggy.Views.PlayerPanel;
using SolreTec.Piggy.Views.Wheel;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PiggyTests : SceneTest
    {
        /// <summary>
        /// Roll lists handed to the server through QueuePiggyRolls; tests that queue the first then
        /// wait for a paying bet, and tests that queue the second wait for a bet with no win.
        /// </summary>
        private static readonly double[] WinningRolls = { 0.0, 0.5, 0.99 };
        private static readonly double[] LosingRolls = { 0.99, 0.99 };

        /// <summary>
        /// Frames are 0.05 s and the default limit is 20 s of summed frame time, so Until(() =&gt;
        /// false, 1f) runs about 20 frames whatever the machine's speed.
        /// </summary>
        public PiggyTests() : base(0.05f, 20, gameTime: true)
        {
        }

        private static DynamicModel Model => Settings.Model;

        /// <summary>
        /// Hex key string of the client's current token, the form the server's Deposit and Balance
        /// calls take in these tests.
        /// </summary>
        private static string Token => KeyGenUtils.ToKeyString(GlobalModelFields.Services.TokenService.Token);

        /// <summary>
        /// GameObject.Find returns null for a missing or inactive object, so this throws rather
        /// than returning an empty string.
        /// </summary>
        private static string TextOf(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

        private static void Load()
        {
            SceneManager.LoadScene("Piggy");
            // One frame after LoadScene gives the scene a chance to come up before tests look
            // objects up by name.
            Host.Frame(0.02f);
        }

        private static void Hit()
        {
            // Press and release happen in separate frames, so one frame sees the key down and a
            // later frame sees it up.
            Host.PressKey(Key.Space);
            Host.Frame(0.02f);
            Host.ReleaseKey(Key.Space);
            Host.Frame(0.02f);
        }

        /// <summary>
        /// Waits for the real balance to equal the amount deposited, so it expects a starting
        /// balance of zero; a second deposit in the same test would never satisfy this wait.
        /// </summary>
        private void Deposit(long amount)
        {
            _server.Deposit(Token, amount);
            Assert.True(Until(() => Model.GetLong("P1BalanceReal") == amount));
        }

        /// <summary>
        /// Gathers every bet from OnP1FlyStarEvent and hits at most 30 times, stopping as soon as
        /// any gathered bet meets wanted. Each hit must raise at least one new event within Until's
        /// limit, or the test fails. All bets are returned, so callers take Last() for the latest
        /// one.
        /// </summary>
        private List<MwPiggyBetPlace> HitUntil(Func<MwPiggyBetPlace, bool> wanted)
        {
            var bets = new List<MwPiggyBetPlace>();
            Model.EventManager.Bind<MwPiggyBetPlace>("OnP1FlyStarEvent", bets.Add);
            // If the first hit already yields a matching bet, the loop ends after one pass.
            for (var i = 0; i < 30 && !bets.Any(wanted); i++)
            {
                var count = bets.Count;
                Hit();
                Assert.True(Until(() => bets.Count > count));
            }

            // Fails the test when 30 hits passed without a match.
            Assert.Contains(bets, b => wanted(b));
            return bets;
        }

        [Fact]
        public void WinningHitFliesItsScoreAndTheBalanceCatchesUpWhileALosingHitShowsAtOnce()
        {
            Load();
            Deposit(100000);
            var scores = new List<long>();
            var totals = new List<string>();
            Model.EventManager.Bind<long>("OnP1GotScore", scores.Add);
            var shown = new List<(long Expected, long Visual)>();
            // When each star flies, records the real balance minus this bet's win and bonus win
            // next to the shown balance. The assert below requires them to be equal, so the
            // displayed balance must not yet include the win at that moment.
            Model.EventManager.Bind<MwPiggyBetPlace>("OnP1FlyStarEvent", bet =>
                shown.Add((Model.GetLong("P1BalanceReal") - bet.Win - bet.BonusWin, Model.GetLong("P1Balance"))));

            _server.QueuePiggyRolls(WinningRolls);
            var bets = HitUntil(b => b.Win > 0 && b.BonusWin == 0);
            Assert.All(shown, s => Assert.Equal(s.Expected, s.Visual));
            var win = bets.Last().Win;
            // Samples the TotalScore text on every frame until a score has arrived and the shown
            // balance has caught up with the real one, so a short-lived "+win" label is still
            // captured.
            Assert.True(Until(() =>
            {
                totals.Add(TextOf("TotalScore"));
                return scores.Count > 0 && Model.GetLong("P1Balance") == Model.GetLong("P1BalanceReal");
            }));
            Assert.Equal(win, scores.Last());
            Assert.Contains("+" + GameUtils.FormatValue(win), totals);

            _server.QueuePiggyRolls(LosingRolls);
            var losing = HitUntil(b => b.Win == 0 && b.BonusWin == 0).Last();
            Assert.Equal(0, losing.Win);
            // After a losing hit, the client's real balance must match the server's own record for
            // the token.
            Assert.Equal(_server.Balance(Token), Model.GetLong("P1BalanceReal"));
        }

        [Fact]
        public void StarsReachingASpinStopTheWheelOnThePaidMultiplierThenPayTheBalance()
        {
            Load();
            Deposit(100000);
            var ends = new List<int>();
            Model.EventManager.Bind<int>("OnWheelSpinEnd", ends.Add);
            var bonus = HitUntil(b => b.BonusWin > 0).Last();
            // Stars are back to zero once a bonus bet has been seen.
            Assert.Equal(0, Model.GetInt("P1Stars"));

            var sectors = GameObject.Find("Spin").GetComponentsInChildren<PiggyWheelSectorView>();
            // Each sector's second child holds the shadow image that the wheel fades.
            Image Shadow(PiggyWheelSectorView s) => s.transform.GetChild(1).GetComponent<Image>();
            Assert.True(Until(() => sectors.Any(s => Shadow(s).color.a > 0.3f)));
            // Once some shadow is more than 0.3 opaque, exactly one sector must be fully clear,
            // and its name must end in "x" plus the bet's bonus multiplier.
            var stopped = Assert.Single(sectors, s => Shadow(s).color.a == 0f);
            Assert.EndsWith("x" + bonus.BonusMultiplier, stopped.name);

            Assert.True(Until(() => ends.Contains(1)));
            // When the spin-end event with value 1 arrives, the shown balance still trails the
            // real one, and the next line waits for it to catch up.
            Assert.True(Model.GetLong("P1Balance") < Model.GetLong("P1BalanceReal"));
            Assert.True(Until(() => Model.GetLong("P1Balance") == Model.GetLong("P1BalanceReal")));
        }

        [Fact]
        public void HitWithoutBalanceIsRefused()
        {
            // Console output is captured to find the refusal text, and the old writer is restored
            // in finally so a failing assert does not leave later tests writing into this buffer.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Load();
                var hits = 0;
                Model.EventManager.Bind<long>("OnP1HammerHit", _ => hits++);
                // No deposit was made, so the hit happens at a zero balance and no hammer-hit
                // event, stars or server balance may follow.
                Hit();
                Assert.True(Until(() => output.ToString().Contains("insufficient balance")));
                Assert.Equal(0, hits);
                Assert.Equal(0, Model.GetInt("P1Stars"));
                Assert.Equal(0, _server.Balance(Token));
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void EnergyGainedByAHitDecays()
        {
            Load();
            Deposit(10000);
            Hit();
            Assert.True(Until(() => Model.GetFloat("P1EnergyVisual") > 0));
            var energy = Model.GetFloat("P1EnergyVisual");
            // Runs 1 s of frame time (about 20 frames) with no early exit; the energy must then be
            // at least 0.1 and at most its earlier value minus 1, so it fell by at least one unit
            // but did not reach zero.
            Until(() => false, 1f);
            Assert.InRange(Model.GetFloat("P1EnergyVisual"), 0.1f, energy - 1f);
        }

        [Fact]
        public void JackpotPanelsShowNamedOnesInPlaceAndTheBiggestAtTheCentre()
        {
            Load();
            Assert.True(Until(() => Model.Get<object>("Jackpots") != null));
            // One more frame after the Jackpots value appears lets the panels pick it up.
            Host.Frame(0.02f);
            var panels = GameObject.Find("Jackpots").transform;
            // Returns null when the named child is missing, so a missing child surfaces as a null
            // reference on .text.
            TMP_Text Text(int panel, string name) => panels.GetChild(panel).Find(name)?.GetComponent<TMP_Text>();

            Assert.Equal("GRAND", Text(0, "Name").text);
            Assert.Equal("1000.00", Text(0, "Count").text);
            // The second panel shows an image in place of its name text, whose object must be
            // inactive.
            Assert.True(panels.GetChild(1).Find("NameImageMINI").gameObject.activeSelf);
            Assert.False(Text(1, "Name").gameObject.activeSelf);
            Assert.Equal("50.00", Text(1, "Count").text);
            Assert.Equal("MAJOR", Text(2, "Name").text);
        }

        [Fact]
        public void JackpotWinShowsOnHammerAndPanelWhilePlayerStatusIsCached()
        {
            Load();
            var states = GameObject.Find("Player1").transform.Find("State");
            // Name of the single active child under Player1/State; Single throws if none or
            // several are active.
            string State() => states.Cast<Transform>().Single(s => s.gameObject.activeSelf).name;
            var mini = GameObject.Find("Jackpots").transform.GetChild(1);
            Assert.False(mini.Find("Win").gameObject.activeSelf);
            Deposit(100000);
            _server.QueuePiggyRolls(LosingRolls);
            HitUntil(b => b.Win == 0);
            Assert.True(Until(() => State() == "Play"));
            _server.QueuePiggyRolls(WinningRolls);
            HitUntil(b => b.Win > 0);
            Assert.True(Until(() => State() == "Win"));

            // A jackpot game event for place 1 with amount 7777 is raised straight on the model,
            // and the panel is expected to show it as "77.77".
            Model.EventManager.Invoke("OnGameEvent", new MwGameEvent { Type = EGameEventType.Jackpot, Place = 1, AdditionalId = 1, Amount = 7777 });
            Host.Frame(0.02f);
            Assert.Equal("Jp", State());
            Assert.True(GameObject.Find("JackpotText").activeInHierarchy);
            Assert.True(Until(() => mini.Find("Count").GetComponent<TMP_Text>().text == "77.77", 0.5f));
            Assert.True(mini.Find("Win").gameObject.activeSelf);

            Assert.True(Until(() => State() != "Jp"));
            var status = Model.Get<EPiggyPlayerStateType>("P1Status");
            // After the jackpot view, the state returns to the cached P1Status, except that a
            // cached Win is shown as WinInfo.
            Assert.Equal((status == EPiggyPlayerStateType.Win ? EPiggyPlayerStateType.WinInfo : status).ToString(), State());
            Assert.True(Until(() => !mini.Find("Win").gameObject.activeSelf));
        }

        [Fact]
        public void IconsAppearInPlayAndStopInWin()
        {
            Load();
            var slots = Enumerable.Range(0, 4).Select(i => GameObject.Find($"IconSlot{i}").transform).ToList();
            // A slot counts as showing an icon when its first child is active; empty slots are
            // skipped.
            bool AnyIcon() => slots.Any(s => s.childCount > 0 && s.GetChild(0).gameObject.activeSelf);
            Assert.True(Until(AnyIcon, 60f));

            Deposit(100000);
            HitUntil(b => b.BonusWin > 0);
            // Waits until the game state leaves Play after a bonus, then requires the icons to
            // vanish and stay gone for a further second of frame time.
            Assert.True(Until(() => Model.Get<MwGameState>("State").Status != ZalmeNo.Internal.Proto.Stellar.PEventGameState.Play));
            Assert.True(Until(() => !AnyIcon(), 60f));
            Until(() => AnyIcon(), 1f);
            Assert.False(AnyIcon());
        }

        [Fact]
        public void MovingSlotStopsOnItsSectorAndTextCounterPingsBack()
        {
            // The slot is assembled by hand, with four named sprites and its private fields set
            // through Host.Set, so no scene is loaded.
            var sprites = Enumerable.Range(0, 4).Select(i => new Sprite { name = $"S{i}" }).ToArray();
            var slot = new GameObject("Slot").AddComponent<MovingSlotView>();
            var image = new GameObject("Sector").AddComponent<Image>();
            var container = image.gameObject.AddComponent<MovingSlotSectorContainer>();
            Host.Set(container, "_slotImage", image);
            Host.Set(slot, "_slotsMoveContainer", new GameObject("Move").transform);
            Host.Set(slot, "_slotSectorContainers", new[] { container });
            Host.Set(slot, "_slotSectors", sprites);
            slot.SetRandomProgress();
            slot.StartMoving();
            // Moving for the acceleration time plus one full circle brings the slot to full speed
            // before it is stopped.
            Until(() => false, slot.AccelerationTime + slot.FullCircleTime);
            // StopMoving returns how long the stop takes; waiting that long plus 0.1 s must leave
            // sector 2's sprite "S2" on the image.
            var stopTime = slot.StopMoving(2);
            Until(() => false, stopTime + 0.1f);
            Assert.Equal("S2", image.sprite.name);

            var text = new GameObject("Counter").AddComponent<TextMeshProUGUI>();
            var counter = text.gameObject.AddComponent<TextAnimCounter>();
            Host.Set(counter, "text", text);
            Host.Frame(0.02f);
            // Shortly after the ping starts the scale must be above 1, and after a further 0.5 s
            // it must be back at exactly 1.
            counter.ScalePingAnim(0.2f, 0.2f, 1.5f);
            Host.Frame(0.1f);
            Assert.True(text.transform.localScale.x > 1f);
            Until(() => false, 0.5f);
            Assert.Equal(1f, text.transform.localScale.x);
        }
    }
}
