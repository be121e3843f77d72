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

        private static void Play(System.Action build)
        {
            Host.RegisterScene("Test", build);
            UnityEngine.SceneManagement.SceneManager.LoadScene("Test");
            Host.Frame(0.02f);
        }

        [Theory]
        [InlineData(true, 0f)]
        [InlineData(false, 30f)]
        public void PlatformUIObjectSpawnerSpawnsItsObjectUnderItself(bool resetPosition, float x)
        {
            GameObject spawner = null;
            Play(() =>
            {
                var item = new GameObject("Item").GetComponent<RectTransform>();
                item.anchoredPosition = new Vector2(30, 40);
                spawner = new GameObject("Spawner");
                var component = spawner.AddComponent<PlatformUIObjectSpawner>();
                Host.Set(component, "_desktopObject", item);
                Host.Set(component, "_resetPosition", resetPosition);
            });

            Assert.Equal(1, spawner.transform.childCount);
            var spawned = (RectTransform)spawner.transform.GetChild(0);
            Assert.Equal("Item(Clone)", spawned.name);
            Assert.Equal(x, spawned.anchoredPosition.x);
        }

        [Theory]
        [InlineData(1f, 0f, 120f)]
        [InlineData(0.5f, 10f, 70f)]
        public void NotchHeightSetterSetsTheNotchHeight(float multiplier, float additional, float expected)
        {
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
