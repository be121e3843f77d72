/*
 * Tests two view components by building them inside a scene registered through Host and running it
 * for one frame with Play. Private fields are set by name through Host.Set before the frame runs.
 * The platform and screen are faked through Host, and the platform is restored to LinuxPlayer even
 * when building fails, so it does not carry into other tests.
 */
using SolreTec.Piggy.Views;
using SolreTec.RocketGameMobile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ViewsTests
    {
        public ViewsTests()
        {
            Host.Reset();
        }

        /// <summary>
        /// Registers build as the "Test" scene, loads it and advances one 0.02 frame so the scene's
        /// components have run before the test asserts.
        /// </summary>
        private static void Play(System.Action build)
        {
            Host.RegisterScene("Test", build);
            UnityEngine.SceneManagement.SceneManager.LoadScene("Test");
            Host.Frame(0.02f);
        }

        [Theory]
        [InlineData(true, 0f, RuntimePlatform.LinuxPlayer, "Desktop")]
        [InlineData(false, 30f, RuntimePlatform.LinuxPlayer, "Desktop")]
        [InlineData(true, 0f, RuntimePlatform.Android, "Mobile")]
        [InlineData(true, 0f, RuntimePlatform.WebGLPlayer, "Web")]
        public void PlatformUIObjectSpawnerSpawnsItsPlatformsObjectUnderItself(bool resetPosition, float x, RuntimePlatform platform, string expected)
        {
            GameObject spawner = null;
            Host.SetPlatform(platform);
            try
            {
                Play(() =>
                {
                    spawner = new GameObject("Spawner");
                    var component = spawner.AddComponent<PlatformUIObjectSpawner>();
                    foreach (var name in new[] { "Desktop", "Mobile", "Web" })
                    {
                        var item = new GameObject(name).GetComponent<RectTransform>();
                        // Each candidate sits at x = 30, so the clone's x shows whether
                        // _resetPosition moved it: 0 when true, 30 when false.
                        item.anchoredPosition = new Vector2(30, 40);
                        Host.Set(component, $"_{name.ToLowerInvariant()}Object", item);
                    }
                    Host.Set(component, "_resetPosition", resetPosition);
                });
            }
            finally
            {
                // Restores the default platform so a faked Android or WebGL does not affect later
                // tests.
                Host.SetPlatform(RuntimePlatform.LinuxPlayer);
            }

            Assert.Equal(1, spawner.transform.childCount);
            var spawned = (RectTransform)spawner.transform.GetChild(0);
            // Exactly one clone is spawned, and it comes from the current platform's object.
            Assert.Equal(expected + "(Clone)", spawned.name);
            Assert.Equal(x, spawned.anchoredPosition.x);
        }

        [Theory]
        [InlineData(1f, 0f, 120f)]
        [InlineData(0.5f, 10f, 70f)]
        public void NotchHeightSetterSetsTheNotchHeight(float multiplier, float additional, float expected)
        {
            // A safe area starting at y = 100 with height 1700 on a 1920-high screen leaves 1920 −
            // 1800 = 120 at the top; expected heights are 120 × 1 + 0 = 120 and 120 × 0.5 + 10 =
            // 70.
            Host.SetScreen(1080, 1920, new Rect(0, 100, 1080, 1700));
            GameObject notch = null;
            Play(() =>
            {
                notch = new GameObject("Notch");
                var setter = notch.AddComponent<NotchHeightSetterLayoutElement>();
                Host.Set(setter, "_heightMultiplier", multiplier);
                Host.Set(setter, "_additionalHeight", additional);
            });

            Assert.Equal(expected, notch.GetComponent<LayoutElement>().minHeight);
        }
    }
}
