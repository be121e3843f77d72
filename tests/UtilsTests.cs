/*
 * Unit tests for the collection extensions, Bezier and easing helpers and Transform helpers, with
 * expected values worked out by hand. The constructor calls Host.Reset, and xUnit builds a new
 * instance for each test, so every test starts after a reset.
 */
using System.Collections.Generic;
using System.Linq;
using SolreTec.Piggy.Utils;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UtilsTests
    {
        public UtilsTests()
        {
            Host.Reset();
        }

        [Fact]
        public void RandomElementPicksAMemberAndRemovesItOnlyWhenAsked()
        {
            var list = new List<int> { 1, 2, 3 };
            // Without the flag the pick leaves the list at three members.
            var kept = list.RandomElement();
            Assert.Contains(kept, list);
            Assert.Equal(3, list.Count);

            var removed = list.RandomElement(true);
            Assert.InRange(removed, 1, 3);
            Assert.DoesNotContain(removed, list);
            Assert.Equal(2, list.Count);

            // An empty source gives the element type's default: 0 for int here and null for string
            // below.
            Assert.Equal(0, new List<int>().RandomElement());
            Assert.InRange(Enumerable.Range(1, 3).RandomElement(), 1, 3);
            Assert.Null(Enumerable.Empty<string>().RandomElement());
        }

        [Fact]
        public void WeightedPicksTakeTheOnlyWeightedMember()
        {
            var items = new[] { "a", "b", "c" };
            // Every other member weighs zero, so the one weighted member must be chosen each time;
            // the index overloads are checked the same way.
            Assert.Equal("b", items.RandomElementByWeight(s => s == "b" ? 1f : 0f));
            Assert.Equal(2, items.RandomIndexByWeight(i => i == 2 ? 1f : 0f));
            Assert.Equal(2, new[] { 0f, 0f, 5f, 0f }.RandomIndexByWeight());
            Assert.Equal(1, new[] { 0, 3, 0 }.RandomIndexByWeight());
            // Empty float and int arrays both give index 0.
            Assert.Equal(0, new float[0].RandomIndexByWeight());
            Assert.Equal(0, new int[0].RandomIndexByWeight());
        }

        [Theory]
        [InlineData(null, null, true)]
        [InlineData(new[] { 1, 2 }, new[] { 1, 2 }, true)]
        [InlineData(new[] { 1, 2 }, new[] { 2, 1 }, false)]
        [InlineData(new[] { 1 }, new[] { 1, 2 }, false)]
        [InlineData(null, new[] { 1 }, false)]
        public void IsSameMembersComparesInOrder(int[] first, int[] second, bool expected)
        {
            // Order counts, two nulls match, and null never matches a non-null array.
            Assert.Equal(expected, first.IsSameMembers(second));
        }

        [Fact]
        public void IsNullOrEmptyAndShuffle()
        {
            Assert.True(((int[])null).IsNullOrEmpty());
            Assert.True(new int[0].IsNullOrEmpty());
            Assert.False(new[] { 1 }.IsNullOrEmpty());

            var list = Enumerable.Range(0, 20).ToList();
            list.Shuffle();
            // Sorting the shuffled list back gives 0 to 19, so Shuffle only reorders, losing and
            // duplicating nothing.
            Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(i => i));
        }

        [Theory]
        [InlineData(0f, 0f, 0f, 0f, 0f)]
        [InlineData(0.5f, 2f, 2f, 4f, 6f)]
        [InlineData(1f, 4f, 0f, 8f, 0f)]
        public void BezierCurves(float t, float x2, float y2, float x3, float y3)
        {
            // At t = 0.5 the quadratic weighs its points 0.25, 0.5, 0.25: (0,0) + (1,2) + (1,0) =
            // (2,2); the cubic weighs 0.125, 0.375, 0.375, 0.125: (0,3) + (3,3) + (1,0) = (4,6);
            // at t = 1 each returns its last point.
            var quadratic = MathUtils.Bezier2(Vector3.zero, new Vector3(2, 4, 0), new Vector3(4, 0, 0), t);
            var cubic = MathUtils.Bezier3(Vector3.zero, new Vector3(0, 8, 0), new Vector3(8, 8, 0), new Vector3(8, 0, 0), t);
            // Unity's Vector3 == compares approximately, so float rounding does not fail the
            // check.
            Assert.True(quadratic == new Vector3(x2, y2, 0), quadratic.ToString());
            Assert.True(cubic == new Vector3(x3, y3, 0), cubic.ToString());
        }

        [Theory]
        [InlineData(0f, 2f, 2f)]
        [InlineData(2f, 7f, 6f)]
        [InlineData(4f, 12f, 10f)]
        public void SineEaseInOutFixed(float t, float byChange, float toTarget)
        {
            // Start 2, change or target 10, duration 4: halfway the sine curve is at 0.5, giving 2
            // + 10 × 0.5 = 7 by change and 2 + (10 − 2) × 0.5 = 6 toward target; checked to 4
            // decimals.
            Assert.Equal(byChange, EasingFixed.SineEaseInOutFixed(t, 2, 10, 4), 4);
            Assert.Equal(toTarget, EasingToFixed.SineEaseInOutFixed(t, 2, 10, 4), 4);
        }

        [Fact]
        public void ActiveChildrenCountSkipsInactiveAndDestroyedChildren()
        {
            var parent = new GameObject("Parent");
            var children = Enumerable.Range(0, 4).Select(i => new GameObject($"Child{i}")).ToArray();
            foreach (var child in children)
                child.transform.SetParent(parent.transform);
            children[1].SetActive(false);
            // Unity defers Destroy until the end of the frame, so a frame is run before counting.
            Object.Destroy(children[2]);

            Host.Frame(0.02f);

            // Only children 0 and 3 stay active and alive.
            Assert.Equal(2, parent.transform.GetActiveChildrenCount());
            Object.Destroy(parent);
            Host.Frame(0.02f);
            // The destroyed parent still answers and reports no active children.
            Assert.Equal(0, parent.transform.GetActiveChildrenCount());
        }

        [Fact]
        public void RandomInsidePointStaysInTheRect()
        {
            var rectTransform = new GameObject("Area").GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(200, 100);
            // A hundred samples check that each point falls inside the 200 × 100 rect on both
            // axes.
            for (var i = 0; i < 100; i++)
            {
                var point = rectTransform.GetRandomInsidePoint();
                Assert.InRange(point.x, rectTransform.rect.min.x, rectTransform.rect.max.x);
                Assert.InRange(point.y, rectTransform.rect.min.y, rectTransform.rect.max.y);
            }
        }
    }
}
