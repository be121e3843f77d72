/*
 * Drives the Plinko scene by clicking its drop button, with deposits and roll lists handed to the
 * server, and checks where balls finish, balances, gate labels and the pathfinder's paths. The
 * constructor loads the scene, subscribes BallsChanged to the dropped-ball list event and waits
 * until Gate0 shows a multiplier, so every test starts with goals on display. BallsChanged maps
 * each ball that leaves the list to its nearest nail and appends that nail to _ends. Tests
 * therefore wait on _ends.Count to know how many drops have finished. Waits are bounded by real
 * time here, with a 1 ms sleep after each 0.05 s frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Client;
using SolreTec.Plinko.Views.Balls;
using SolreTec.Plinko.Views.Gates;
using SolreTec.Plinko.Views.GridObjects;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PlinkoTests : SceneTest
    {
        /// <summary>
        /// _ends holds the nail nearest to each ball at the moment it left the dropped list, in
        /// leaving order; _dropped mirrors the list as last seen.
        /// </summary>
        private readonly List<GridNail> _ends = new List<GridNail>();
        private readonly List<PlinkoBall> _dropped = new List<PlinkoBall>();

        public PlinkoTests() : base(0.05f, 20, sleep: 1)
        {
            SceneManager.LoadScene("Plinko");
            Settings.Model.EventManager.Bind<List<PlinkoBall>>("OnDroppedBallsListChanged", BallsChanged);
            WaitFor(() => Gate("Gate0").DisplayKF > 0);
        }

        private static DynamicModel Model => Settings.Model;

        private static Dictionary<Vector2Int, GridNail> Nails => Model.Get<Dictionary<Vector2Int, GridNail>>("NailDictionary");

        private static PlinkoGate Gate(string name) => GameObject.Find(name).GetComponent<PlinkoGate>();

        private static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

        /// <summary>
        /// Diffs the new list against the previous one: balls gone since the last call are resolved
        /// to a nail and removed, then newly listed balls are added. ToList copies the removed set
        /// first, because Except reads _dropped lazily and Remove changes it inside the loop.
        /// </summary>
        private void BallsChanged(List<PlinkoBall> balls)
        {
            foreach (var ball in _dropped.Except(balls).ToList())
            {
                // The nearest nail by straight-line distance; on a tie, the first in the
                // dictionary's order wins.
                _ends.Add(Nails.Values.OrderBy(nail => (nail.transform.position - ball.transform.position).magnitude).First());
                _dropped.Remove(ball);
            }
            _dropped.AddRange(balls.Except(_dropped));
        }

        private void Drop(long deposit, params double[] rolls)
        {
            // A zero deposit is skipped, so the refusal test drops with an empty balance.
            if (deposit > 0)
            {
                _server.Deposit(KeyGenUtils.ToKeyString(GlobalModelFields.Services.TokenService.Token), deposit);
            }
            _server.QueuePlinkoRolls(rolls);
            // Host.Click must report that the click was accepted, or the test fails here.
            Assert.True(Host.Click(GameObject.Find("DropButton")));
        }

        private static string Shown(string gate)
        {
            var view = Gate(gate);
            // Gives the sprite name, a space and the Kf text, e.g. "GateTop x10"; a gate with
            // empty Kf text leaves a trailing space, as Gate6 shows.
            return view.GetComponent<Image>().sprite.name + " " + view.transform.Find("Kf").GetComponent<TMP_Text>().text;
        }

        [Fact]
        public void GatesTakeTheGoalsMultipliersAndRarities()
        {
            Assert.Equal(new[] { "GateTop x10", "GateRare x3", "GateCommon x1.2", "GateCommon x0.5", "GateRare x1.5", "GateTop x5", "GateCommon " },
                Enumerable.Range(0, 7).Select(i => Shown("Gate" + i)));
            Assert.Equal("GateTop FREE", Shown("BonusGateLeft"));

            var symmetric = new long[] { 500, 150, 50, 50, 150, 500 };
            // The goal list sent has seven entries with 0 first, and Gate0 to Gate5 must then hold
            // the other six values in order.
            Model.Get<SolreTec.Plinko.PlinkoGameLogic>("GameLogicInstance")
                .ReceiveNewGoals(symmetric.Prepend(0).Select(kf => new ZalmeNo.Internal.Proto.Stellar.PPlinkoGoal { Kf = kf }).ToList());
            Assert.Equal(symmetric.Select(kf => (ulong)kf), Enumerable.Range(0, 6).Select(i => Gate("Gate" + i).TrueKF));
        }

        [Fact]
        public void WinningDropFollowsAPathToTheGateOfItsMultiplierAndAddsWinAmount()
        {
            // Worked numbers: 1000 deposited, 100 staked and a win of 500 give the expected
            // balance of 1400, with the win shown as "5.00".
            Drop(1000, 0.99);
            WaitFor(() => _ends.Count == 1);

            Assert.Same(Gate("Gate5").RelatedNail, _ends[0]);
            Assert.Equal(500ul, Model.Get<ulong>("WinAmount"));
            Assert.Equal(1400, Model.GetLong("Balance"));
            Assert.Equal(PlayerUIStates.Win, Model.Get("PlayerUIState", PlayerUIStates.None));
            Assert.Equal("5.00", Text("WinAmount"));
        }

        [Fact]
        public void LosingDropIsSentOutAtTheSide()
        {
            Drop(1000, 0.1);
            WaitFor(() => _ends.Count == 1);

            var end = _ends[0];
            // A losing ball stops at a nail in row 2 or lower, and at least one of that nail's
            // lower neighbours is of type Out.
            Assert.True(end.Position.y >= 2);
            Assert.Contains(PathfinderItem.Types.Out, new[] { end.Near[PathfinderItem.Directions.BottomLeft].Type, end.Near[PathfinderItem.Directions.BottomRight].Type });
            Assert.Equal(PlayerUIStates.Lose, Model.Get("PlayerUIState", PlayerUIStates.None));
            var ball = GameObject.Find("Balls").GetComponentsInChildren<PlinkoBall>().Single();
            WaitFor(() => !ball.gameObject.activeSelf);
            // Once the ball is deactivated it must be lower than that end nail; 1000 less the 100
            // stake leaves 900.
            Assert.True(ball.transform.position.y < end.transform.position.y);
            Assert.Equal(0ul, Model.Get<ulong>("WinAmount"));
            Assert.Equal(900, Model.GetLong("Balance"));
        }

        [Theory]
        [InlineData(0, 0, 6, 6)]
        [InlineData(6, 0, 0, 6)]
        [InlineData(3, 0, 0, 4)]
        [InlineData(0, 0, 6, 4)]
        [InlineData(5, 1, 2, 5)]
        public void PathfinderFindsAPathThroughTheGrid(int startX, int startY, int endX, int endY)
        {
            var start = Nails[new Vector2Int(startX, startY)];
            var end = Nails[new Vector2Int(endX, endY)];
            var path = GameObject.Find("Pathfinder").GetComponent<PlinkoPathfinder>().FindPath(start, end);

            Assert.Same(start, path[0].GridObject);
            Assert.Same(end, path[^1].GridObject);
            for (var i = 1; i < path.Length; i++)
            {
                Assert.Same(path[i - 1].GridObject.Near[path[i].Direction].GridObject, path[i].GridObject);
                Assert.Equal(path[i].GridObject.Position, path[i].GridPos);
            }
            // The number of bottom-left or bottom-right steps equals the number of rows descended.
            Assert.Equal(endY - startY, path.Count(step => step.IsBottomLeft || step.IsBottomRight));
            Assert.All(path.Skip(1), step => Assert.True(step.IsLeftOrDown || step.IsRightOrDown));
            // Columns are doubled and the odd-row offset added, so each downward diagonal step
            // covers one unit and each sideways step two. For (5,1) to (2,5): x = -6 + 1 - 1 = -6,
            // and (6 - 4) / 2 = 1 sideways step; for (0,0) to (6,6): (12 - 6) / 2 = 3.
            var x = (endX - startX) * 2 + endY % 2 - startY % 2;
            Assert.Equal(Math.Max(0, Math.Abs(x) - (endY - startY)) / 2, path.Skip(1).Count(step => step.IsLeft || step.IsRight));
        }

        [Fact]
        public void BonusFreeDropsArePlayedAndThenStopped()
        {
            // Four rolls: the first ball lands on a bonus gate, which starts three free drops
            // whose rolls follow in the list.
            Drop(100, 0.32, 0.99, 0.0, 0.5);
            WaitFor(() => Model.GetBool("IsFreeGameMode"));

            Assert.Contains(_ends[0], new[] { Gate("BonusGateLeft").RelatedNail, Gate("BonusGateRight").RelatedNail });
            Assert.Equal(1550, Model.GetLong("Balance"));
            Assert.Equal("x3/3", Text("FreeGameAmount"));
            // During free mode gates 0, 1, 3 and 5 take the GateTop sprite but keep their
            // multipliers, and the drop button is disabled.
            Assert.Equal(new[] { "GateTop x10", "GateTop x3", "GateTop x0.5", "GateTop x5" }, new[] { 0, 1, 3, 5 }.Select(i => Shown("Gate" + i)));
            Assert.False(GameObject.Find("DropButton").GetComponent<Button>().interactable);

            WaitFor(() => !Model.GetBool("IsFreeGameMode"));
            // The three free drops must end on the Gate0, Gate3 and Gate5 nails; the names are
            // sorted so landing order does not matter.
            Assert.Equal(new[] { "Gate0", "Gate3", "Gate5" }.Select(g => Gate(g).RelatedNail.name), _ends.Skip(1).Select(nail => nail.name).Order());
            Assert.Equal("Play", Settings.Fsm.CurrentStateName);
            // After free mode, Gate1 returns to its Rare sprite and the button works again.
            Assert.Equal("GateRare x3", Shown("Gate1"));
            Assert.True(GameObject.Find("DropButton").GetComponent<Button>().interactable);
            WaitFor(() => GameObject.Find("Balls").GetComponentsInChildren<PlinkoBall>().Length == 0 && Model.Get("PlayerUIState", PlayerUIStates.Win) == PlayerUIStates.None);
        }

        [Fact]
        public void TwoQuickBonusesPlayBothBonusesFreeDrops()
        {
            // Eight rolls for two bonus rounds, and a second click right after the first, before
            // the first bonus has played out.
            Drop(200, 0.32, 0.99, 0.0, 0.5, 0.32, 0.99, 0.0, 0.5);
            Assert.True(Host.Click(GameObject.Find("DropButton")));
            WaitFor(() => _ends.Count == 8, 60);

            WaitFor(() => !Model.GetBool("IsFreeGameMode"));
            // Six of the eight finished balls are free drops on the Gate0, Gate3 and Gate5 nails,
            // three per bonus.
            Assert.Equal(6, _ends.Count(nail => new[] { "Gate0", "Gate3", "Gate5" }.Any(g => Gate(g).RelatedNail == nail)));
        }

        [Fact]
        public void DropIsRefusedWithoutBalance()
        {
            Drop(0, 0.99);
            // Waits for any message, then requires that no ball was created and the balance stayed
            // at 0.
            WaitFor(() => Text("Message") != "");

            Assert.Equal("not enough balance", Text("Message"));
            Assert.Empty(GameObject.Find("Balls").GetComponentsInChildren<PlinkoBall>());
            Assert.Equal(0, Model.GetLong("Balance"));
        }
    }
}
