/*
 * Drives single game components through the simulated Unity host. Each test builds a one-object
 * scene with Scene<T>, wires private fields through Host.Set, then advances time with Run or
 * Host.Frame and checks what is shown or what the model holds. Host and Settings are static and
 * shared, so the constructor resets the host and installs a fresh SimpleModel before every test,
 * and parallel test runs are turned off for the assembly. Several model-bound components are
 * checked right after Settings.Model.Set with no frame in between, so those bindings react as soon
 * as the value is set.
 */
using System;
using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Device;
using SolreTec.Piggy.Tools;
using SolreTec.Piggy.Tools.Anims;
using SolreTec.Piggy.Tools.Indexing;
using SolreTec.Piggy.Utils;
using SolreTec.Piggy.Views;
using SolreTec.Piggy.Views.PlayerPanel;
using SolreTec.Piggy.Views.Wheel;
using SolreTec.Piggy.Views.Windows;
using SolreTec.RocketGameMobile;
using SolreTec.RocketGameMobile._SRC;
using SolreTec.RocketGameWL._SRC;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Fixed frame length in seconds. Run counts time in steps of this length, so every
        /// duration is rounded up to a multiple of 0.02 s: Run(0.11f) runs six frames, 0.12 s.
        /// </summary>
        private const float Dt = 0.02f;

        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before each test and clears what
        /// the previous test left in the static host and model.
        /// </summary>
        public FrameworkTests()
        {
            Host.Reset();
            Settings.Model = new SimpleModel();
        }

        /// <summary>
        /// Registers a builder for a scene named Test, loads it and runs one frame, so the
        /// component has seen a frame before the test touches it. The setup callback runs inside
        /// the builder, before that frame, which is where tests wire fields. Returns the component
        /// the builder created.
        /// </summary>
        private static T Scene<T>(Action<T> setup = null) where T : Component
        {
            T component = null;
            Host.RegisterScene("Test", () =>
            {
                component = new GameObject(typeof(T).Name).AddComponent<T>();
                setup?.Invoke(component);
            });
            SceneManager.LoadScene("Test");
            Host.Frame(Dt);
            return component;
        }

        /// <summary>
        /// Creates T on a new object and parents it to the given component's transform, so tests
        /// can build small hierarchies inside the setup callback.
        /// </summary>
        private static T Child<T>(Component parent) where T : Component
        {
            var child = new GameObject(typeof(T).Name).AddComponent<T>();
            child.transform.SetParent(parent.transform);
            return child;
        }

        private static void Run(float seconds)
        {
            // The 1e-4 slack keeps float drift from adding a frame: for Run(0.1f), t is about 0.1
            // after five steps, which is not below 0.0999, so exactly five frames run even when
            // the sum lands just under 0.1.
            for (var t = 0f; t < seconds - 1e-4f; t += Dt)
            {
                Host.Frame(Dt);
            }
        }

        [Fact]
        public void MovingSlotViewLoopsThenStopsOnTheSectorInItsStopTime()
        {
            // Four distinct sprite objects, so each sector index maps to one sprite and
            // Assert.Same can tell them apart.
            var sprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
            Image image = null;
            RectTransform move = null;
            // The slot image and the move container are separate children, and the single sector
            // container shows its sprite on that image.
            var slot = Scene<MovingSlotView>(s =>
            {
                image = Child<Image>(s);
                move = Child<Image>(s).GetComponent<RectTransform>();
                var container = Child<MovingSlotSectorContainer>(s);
                Host.Set(container, "_slotImage", image);
                Host.Set(s, "_slotsMoveContainer", move);
                Host.Set(s, "_slotSectorContainers", new[] { container });
                Host.Set(s, "_slotSectors", sprites);
            });

            slot.StartMoving();
            // Past the acceleration and three full circles the slot runs at full speed; the sprite
            // must then change within half a circle, which shows it is still looping.
            Run(slot.AccelerationTime + 3 * slot.FullCircleTime);
            var before = image.sprite;
            Run(slot.FullCircleTime / 2);
            Assert.NotSame(before, image.sprite);

            // Asks to stop on sector 2. The returned time must lie between half and one and a half
            // of four sectors' worth of STOP_TIME_PER_SECTOR.
            var stopTime = slot.StopMoving(2);
            Assert.InRange(stopTime, 0.5f * 4 * MovingSlotView.STOP_TIME_PER_SECTOR, 1.5f * 4 * MovingSlotView.STOP_TIME_PER_SECTOR);
            // At 0.1 s before the stop time the slot must not yet rest on the target. At 0.12 s
            // later, 0.02 s past the stop time, sprite 2 must show and the move container must be
            // back at y = 0.
            Run(stopTime - 0.1f);
            Assert.False(image.sprite == sprites[2] && move.localPosition.y == 0f);
            Run(0.12f);
            Assert.Same(sprites[2], image.sprite);
            Assert.Equal(0f, move.localPosition.y, 4);
        }

        [Fact]
        public void TextAnimPingerPingsAndReturnsToScaleOne()
        {
            TMP_Text text = null;
            var pinger = Scene<TextAnimPinger>(p => Host.Set(p, "text", text = Child<TextMeshProUGUI>(p)));

            // After 0.1 s the text must be at the 1.5 peak. After 0.12 s more the scale must be
            // exactly one again, not merely close to it.
            pinger.ScalePingAnim(0.1f, 0.1f, 1.5f);
            Run(0.1f);
            Assert.Equal(1.5f, text.transform.localScale.x, 3);
            Run(0.12f);
            Assert.Equal(Vector3.one, text.transform.localScale);
        }

        [Theory]
        [InlineData(false, 1)]
        [InlineData(true, 0)]
        public void AxUnityAnimatorPlaysItsSequenceAndRunsTheStopAction(bool onlyOnStopPath, int stopsAtEnd)
        {
            // The component drives an Animator added to its own object.
            var animator = Scene<AxUnityAnimator>(a => Host.Set(a, "_animator", a.gameObject.AddComponent<Animator>()));
            var first = new AnimationStateData("First", 0.1f);
            var second = new AnimationStateData("Second", 0.1f);
            var done = 0;
            var stops = 0;

            // Queues two 0.1 s states, an action at the end of the path and a stop action.
            // onlyOnStopPath decides whether that stop action also fires when the path ends by
            // itself.
            animator.PlaySequence(first, second).InsertActionToPath(() => done++).InsertActionOnStop(() => stops++, onlyOnStopPath);
            Host.Frame(Dt);
            Assert.Equal(first.AnimationHash, animator.CurrentAnimationHash);
            Run(0.11f);
            Assert.Equal(second.AnimationHash, animator.CurrentAnimationHash);
            Run(0.14f);
            // About 0.27 s have passed, more than the 0.2 s sequence. The path action ran once and
            // the path is over; the stop action ran once only when onlyOnStopPath is false.
            Assert.Equal((1, stopsAtEnd, false), (done, stops, animator.IsPathPlaying));

            // An explicit Stop during play adds exactly one more stop call in both cases.
            animator.InsertActionOnStop(() => stops++, onlyOnStopPath).Play(first);
            animator.Stop();
            Assert.Equal(stopsAtEnd + 1, stops);
        }

        [Fact]
        public void LoopingPathRunsItsStepsOncePerUpdate()
        {
            // Loop makes the path restart after its last step.
            var path = new CPath { Loop = true };
            var runs = 0;
            // Stopping after three runs keeps a broken loop from running forever; the asserts look
            // only at the first two updates.
            path.Wait(0f).Action(() =>
            {
                if (++runs > 3)
                {
                    path.StopPath();
                }
            });
            // Even with a zero wait, each update must run the loop body once and not repeat it
            // within the same update.
            path.DoUpdate(Dt);
            Assert.Equal(1, runs);
            path.DoUpdate(Dt);
            Assert.Equal(2, runs);
        }

        [Theory]
        [InlineData("BackIn")]
        [InlineData("BackOut")]
        [InlineData("SineOut")]
        [InlineData("SineInOut")]
        public void PathUtilsEasingsEndAtToAndWaitForTheTimeGot(string easing)
        {
            var path = new CPath();
            var values = new List<float>();
            CPathEasingAction action = values.Add;
            var done = false;
            // Each easing runs 0.3 s from 2 to 5 and reports every value into the list. Then comes
            // a 0.2 s wait whose length is supplied by a delegate, and then the flag is set.
            _ = easing switch
            {
                "BackIn" => path.EasingBackEaseIn(0.3f, 2f, 5f, action),
                "BackOut" => path.EasingBackEaseOut(0.3f, 2f, 5f, action),
                "SineOut" => path.EasingSineEaseOut(0.3f, 2f, 5f, action),
                _ => path.EasingSineEaseInOut(0.3f, 2f, 5f, action),
            };
            path.Wait(() => 0.2f).Action(() => done = true);

            // 30 frames of 0.02 s cover 0.6 s, more than the 0.5 s of easing and wait. The flag
            // must stay false through the first 20 frames (0.4 s), so the wait is not skipped.
            for (var i = 0; i < 30; i++)
            {
                path.DoUpdate(Dt);
                Assert.True(i >= 20 || !done);
            }
            // The last reported value must be exactly the end value, for the Back easings too.
            Assert.Equal(5f, values[^1]);
            Assert.True(done);
        }

        [Fact]
        public void IndexedTMPMoneyDataBindShowsItsPlayersField()
        {
            // Index 2 and the model name Win make the bound key P2Win.
            var bind = Scene<IndexedTMPMoneyDataBind>(b =>
            {
                b.Index = 2;
                Host.Set(b, "_textModelName", "Win");
            });

            Settings.Model.Set("P2Win", 1234L);

            // The long 1234 shows as 12.34, which is divided by 100 with two decimals, and no
            // frame runs after the Set.
            Assert.Equal("12.34", bind.GetComponent<TMP_Text>().text);
        }

        [Fact]
        public void WlRocketPlayerBetTextFollowsTheBet()
        {
            var bet = Scene<WlRocketPlayerBetText>(b => b.Index = 1);

            // 250 on P1Bet reads as Bet 2.50, the same cents-to-two-decimals form.
            Settings.Model.Set("P1Bet", 250);

            Assert.Equal("Bet 2.50", bet.GetComponent<TMP_Text>().text);
        }

        [Fact]
        public void PiggyEnergyLogicDecaysWithTheTickIntervalAndLoss()
        {
            // The global energy settings must be in place before the scene starts.
            Settings.Model.Set("EnergyTickInterval", 100L);
            Settings.Model.Set("EnergyLoss", 2);
            Scene<PiggyEnergyLogic>(e => e.Index = 1);

            Settings.Model.Set("P1Energy", 50);
            Run(0.5f);

            // Half a second with loss 2 must leave 40 of 50. The 10 lost is five ticks of 2 at
            // this tick interval.
            Assert.Equal(40f, Settings.Model.GetFloat("P1EnergyVisual"), 2);
        }

        [Fact]
        public void PiggyPlayerButtonsViewFadesAgainstTheIncomePanel()
        {
            CanvasGroup canvas = null;
            Scene<PiggyPlayerButtonsView>(b =>
            {
                b.Index = 3;
                Host.Set(b, "_buttonsCanvas", canvas = b.gameObject.AddComponent<CanvasGroup>());
            });

            // The buttons fade opposite to the panel: an alpha of 0.25 gives 1 - 0.25 = 0.75.
            Settings.Model.Set("P3IncomePanelAlpha", 0.25f);

            Assert.Equal(0.75f, canvas.alpha);
        }

        [Fact]
        public void OrientationControllerSwitchesItsObjects()
        {
            GameObject horizontal = null, vertical = null;
            // Portrait screen, 1080 wide and 1920 high, with a full-screen rect.
            Host.SetScreen(1080, 1920, new Rect(0, 0, 1080, 1920));
            var controller = Scene<OrientationController>(o =>
            {
                Host.Set(o, "_horizontalObject", horizontal = new GameObject("H"));
                Host.Set(o, "_verticalObject", vertical = new GameObject("V"));
            });
            // Portrait enables only the vertical object and publishes the orientation in the
            // model.
            Assert.Equal((true, false, true), (vertical.activeSelf, horizontal.activeSelf, Settings.Model.GetBool("IsVerticalOrientation")));

            Host.SetScreen(1920, 1080, new Rect(0, 0, 1920, 1080));
            // One frame is enough for the controller to see the new size and swap the objects.
            Host.Frame(Dt);

            Assert.Equal((false, true, false), (vertical.activeSelf, horizontal.activeSelf, Settings.Model.GetBool("IsVerticalOrientation")));
            Assert.False(controller.IsVerticalOrientation);
        }

        [Fact]
        public void SettingsTogglesArePersistedAndReadBack()
        {
            Button sound = null;
            Scene<WebSettingsWindow>(w =>
            {
                // Only the sound button is kept for the test. The music button is wired as well,
                // so the window has both fields set.
                Host.Set(w, "_soundBtn", sound = Child<Button>(w));
                Host.Set(w, "_musicBtn", Child<Button>(w));
            });
            var muted = Settings.GlobalModel.GetBool("MuteAllSound");
            Host.Click(sound.gameObject);
            // One click must flip the global flag and save the same value.
            Assert.Equal((!muted, !muted), (Settings.GlobalModel.GetBool("MuteAllSound"), DataSaver.Load<bool>("MuteAllSound")));

            var volume = Scene<MobileVolumeButton>();
            var music = Settings.GlobalModel.GetBool("MuteBgSound");
            Host.Click(volume.gameObject);
            Assert.Equal(!music, DataSaver.Load<bool>("MuteBgSound"));
            // The model is set back to its old value, and a new button scene is loaded. The model
            // then shows the flipped value again, so the saved value is what the button brings in
            // on load.
            Settings.GlobalModel.Set("MuteBgSound", music);
            Scene<MobileVolumeButton>();
            Assert.Equal(!music, Settings.GlobalModel.GetBool("MuteBgSound"));
        }

        [Fact]
        public void IndexedKeyboardDeviceKeyBinderSendsTheDeviceButton()
        {
            var events = new List<bool>();
            // Records each player 1 device-button event with its pressed state.
            Settings.Model.EventManager.Bind<ECustomInputCode, bool>("OnP1DeviceBtn", (_, pressed) => events.Add(pressed));
            Scene<IndexedKeyboardDeviceKeyBinder>(k =>
            {
                k.Index = 1;
                Host.Set(k, "_keyboardInput", Key.Space);
            });

            // Press and release fall in separate frames. The list must hold exactly one press and
            // one release, in that order.
            Host.PressKey(Key.Space);
            Host.Frame(Dt);
            Host.ReleaseKey(Key.Space);
            Host.Frame(Dt);

            Assert.Equal(new[] { true, false }, events);
        }

        [Fact]
        public void ParticlesQueueFlyControllerRentsAndReturnsPooledParticles()
        {
            Transform flying = null;
            var controller = Scene<ParticlesQueueFlyController>(c =>
            {
                // The prefab is kept inactive and set as the source the controller fills its pool
                // from.
                var prefab = new GameObject("Star").AddComponent<PiggyParticlesFlyView>();
                Host.Set(prefab, "_particleSystem", prefab.gameObject.AddComponent<Coffee.UIExtensions.UIParticle>());
                prefab.gameObject.SetActive(false);
                Host.Set(c, "_particlesPrefab", prefab);
                flying = new GameObject("Flying").transform;
            });
            // Setup ends with ten pooled copies already parented under the controller.
            Assert.Equal(10, controller.transform.childCount);
            var ended = 0;

            // Rents three particles into flying and counts each end callback.
            controller.CollectAnimated(Vector3.zero, Vector3.one, flying, 0.1f, 3, 0.05f, onParticleFlyAfterEnd: () => ended++);
            Run(0.12f);
            // After 0.12 s all three are out of the pool: 3 sit under flying and 7 are left.
            Assert.Equal((3, 7), (flying.childCount, controller.transform.childCount));
            Run(1.2f);

            // After the flights each end callback has run once, and all ten copies are back under
            // the controller.
            Assert.Equal((3, 0, 10), (ended, flying.childCount, controller.transform.childCount));
        }
    }
}
