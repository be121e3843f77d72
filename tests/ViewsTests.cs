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

        [Theory]
        [InlineData(true, 0f)]
        [InlineData(false, 30f)]
        public void PlatformUIObjectSpawnerSpawnsItsObjectUnderItself(bool resetPosition, float x)
        {
            GameObject spawner = null;
            Host.RegisterScene("Spawner", () =>
            {
                var item = new GameObject("Item").GetComponent<RectTransform>();
                item.anchoredPosition = new Vector2(30, 40);
                spawner = new GameObject("Spawner");
                var component = spawner.AddComponent<PlatformUIObjectSpawner>();
                Host.Set(component, "_desktopObject", item);
                Host.Set(component, "_resetPosition", resetPosition);
            });

            UnityEngine.SceneManagement.SceneManager.LoadScene("Spawner");
            Host.Frame(0.02f);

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
            Host.RegisterScene("Notch", () =>
            {
                notch = new GameObject("Notch");
                var setter = notch.AddComponent<NotchHeightSetterLayoutElement>();
                Host.Set(setter, "_heightMultiplier", multiplier);
                Host.Set(setter, "_additionalHeight", additional);
            });

            UnityEngine.SceneManagement.SceneManager.LoadScene("Notch");
            Host.Frame(0.02f);

            Assert.Equal(expected, notch.GetComponent<LayoutElement>().minHeight);
        }
    }
}
