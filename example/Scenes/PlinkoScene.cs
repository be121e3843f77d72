/*
 * Builds a Plinko board from code. Nails are laid out in staggered rows and stored by grid
 * position, and then each nail is linked to its six neighbours; each link marks the neighbour as a
 * next nail, a win below the last row, or a way out. Gates are placed under the bottom row and
 * beside row 4. The aim, game logic, free-game parts, money texts and main component are wired to
 * these objects by field name through Host.Set.
 */
using System.Collections.Generic;
using System.Linq;
using SolreTec.Common.Tools;
using SolreTec.Piggy.Tools;
using SolreTec.Plinko;
using SolreTec.Plinko.Data;
using SolreTec.Plinko.Views.Balls;
using SolreTec.Plinko.Views.Gates;
using SolreTec.Plinko.Views.GridObjects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example.Scenes
{
    // The Plinko scene: the app's start, Plinko's start, the aim, a board of nails in rows of 7 and 6, its gates and the ball prefab.
    public static class PlinkoScene
    {
        /// <summary>
        /// Width is the nail count of even rows, Rows the row count, and Step the spacing between
        /// neighbouring nails in local units.
        /// </summary>
        private const int Width = 7;
        private const int Rows = 7;
        private const float Step = 60f;

        public static void Build()
        {
            new GameObject("Startup").AddComponent<Startup>();
            var canvas = new GameObject("Canvas");
            var grid = Child(canvas, "Grid", Vector3.zero);
            var nails = new Dictionary<Vector2Int, GridNail>();
            // Even rows hold Width nails and odd rows one fewer, so 7 rows give 4 × 7 + 3 × 6 = 46
            // nails.
            for (var y = 0; y < Rows; y++)
            {
                for (var x = 0; x < RowLength(y); x++)
                {
                    nails[new Vector2Int(x, y)] = Nail(grid, x, y);
                }
            }

            // Links are built only after every nail exists, because Near looks neighbours up in
            // the finished dictionary.
            foreach (var nail in nails.Values)
            {
                Host.Set(nail, "NearArray", Near(nail.Position, nails));
            }

            var rarities = new[] { Sprite("GateCommon"), Sprite("GateRare"), Sprite("GateTop") };
            // There is one gate per bottom-row nail, one Step below it; Rows must be odd so the
            // last row has Width nails, otherwise the key (Width - 1, Rows - 1) would not be
            // found.
            var gates = Enumerable.Range(0, Width).Select(x => Gate(canvas, "Gate" + x, nails[new Vector2Int(x, Rows - 1)], new Vector3(0, -Step, 0), rarities)).ToArray();
            // Bonus gates sit diagonally outside the end nails of row 4, an even row with Width
            // nails.
            var bonusGates = new[]
            {
                Gate(canvas, "BonusGateLeft", nails[new Vector2Int(0, 4)], new Vector3(-Step, -Step, 0), rarities),
                Gate(canvas, "BonusGateRight", nails[new Vector2Int(Width - 1, 4)], new Vector3(Step, -Step, 0), rarities)
            };

            // The aim sits one Step above the grid origin, and it is given the row 0 nails in x
            // order as its start nails.
            var aim = Child(canvas, "Aim", new Vector3(0, Step, 0)).AddComponent<AimBallController>();
            var aimBall = Child(aim.gameObject, "AimBall", Vector3.zero);
            aimBall.AddComponent<Image>().sprite = Sprite("Ball");
            Host.Set(aim, "_ball", aimBall.transform);
            Host.Set(aim, "_startNails", Enumerable.Range(0, Width).Select(x => nails[new Vector2Int(x, 0)]).ToArray());

            var pathfinder = Child(canvas, "Pathfinder", Vector3.zero).AddComponent<PlinkoPathfinder>();
            var balls = Child(canvas, "Balls", Vector3.zero);
            var prefabs = Child(canvas, "Prefabs", Vector3.zero);
            // The Prefabs holder is inactive, so the ball template built under it stays inactive.
            prefabs.SetActive(false);

            var logic = Child(canvas, "Logic", Vector3.zero).AddComponent<PlinkoGameLogic>();
            Host.Set(logic, "_ballPrefab", Ball(prefabs));
            Host.Set(logic, "_ballsParent", balls.transform);
            Host.Set(logic, "_pathfinder", pathfinder);
            Host.Set(logic, "_aimBall", aim);
            Host.Set(logic, "_gates", gates);
            Host.Set(logic, "_bonusGates", bonusGates);
            Child(canvas, "FreeGames", Vector3.zero).AddComponent<FreegameController>();

            var freePanel = Child(canvas, "FreeGamePanel", Vector3.zero);
            var freeAmountPanel = Child(freePanel, "FreeGameAmountPanel", Vector3.zero);
            var freeAnimation = freePanel.AddComponent<FreeGameAnimationBinder>();
            Host.Set(freeAnimation, "_animator", freePanel.AddComponent<Animator>());
            Host.Set(freeAnimation, "_freeGameAmountPanel", freeAmountPanel);
            Host.Set(freeAnimation, "_freeGameAmount", Child(freeAmountPanel, "FreeGameAmount", Vector3.zero).AddComponent<TextMeshProUGUI>());
            // The banner starts at y 600, the same value as _startPosition; its mover is given y
            // 400 as _finishPosition, 0.5 as duration and the event name OnIsFreeGameModeChanged.
            var banner = Child(canvas, "FreeGameBanner", new Vector3(0, 600, 0));
            banner.AddComponent<TextMeshProUGUI>().text = "FREE DROPS";
            var mover = banner.AddComponent<ObjectPosMover>();
            Host.Set(mover, "_eventName", "OnIsFreeGameModeChanged");
            Host.Set(mover, "_startPosition", new Vector3(0, 600, 0));
            Host.Set(mover, "_finishPosition", new Vector3(0, 400, 0));
            Host.Set(mover, "_animationDuration", 0.5f);

            var drop = Child(canvas, "DropButton", new Vector3(0, -600, 0));
            drop.AddComponent<Button>();
            Child(drop, "DropText", Vector3.zero).AddComponent<TextMeshProUGUI>().text = "Drop 1.00";
            Money(canvas, "Balance", new Vector3(-300, -700, 0));
            Money(canvas, "WinAmount", new Vector3(300, -700, 0));
            var message = Child(canvas, "Message", new Vector3(0, -800, 0)).AddComponent<TextMeshProUGUI>();

            var main = Child(canvas, "PlinkoMain", Vector3.zero).AddComponent<PlinkoGameMain>();
            Host.Set(main, "_logic", logic);
            Host.Set(main, "_grid", grid.transform);
            Host.Set(main, "_dropButton", drop.GetComponent<Button>());
            Host.Set(main, "_messageText", message);
            Host.Set(main, "_bet", 100L);
        }

        /// <summary>
        /// Row 0 has 7 nails, row 1 has 6, row 2 has 7 again.
        /// </summary>
        private static int RowLength(int y) => y % 2 == 0 ? Width : Width - 1;

        private static GameObject Child(GameObject parent, string name, Vector3 position)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.transform.localPosition = position;
            return child;
        }

        private static Sprite Sprite(string name) => new Sprite { name = name };

        private static GridNail Nail(GameObject grid, int x, int y)
        {
            // x is centred on the row's middle and y grows downward: nail (0, 0) sits at x (0 - 3)
            // × 60 = -180, and nail (0, 1) at (0 - 2.5) × 60 = -150 with y -60, so odd rows are
            // offset by half a Step.
            var nail = Child(grid, $"Nail{x}_{y}", new Vector3((x - (RowLength(y) - 1) / 2f) * Step, -y * Step, 0));
            var component = nail.AddComponent<GridNail>();
            var hit = Child(nail, "Hit", Vector3.zero).AddComponent<Image>();
            // The hit image starts fully transparent.
            hit.color = new Color(1, 1, 1, 0);
            Host.Set(component, "_position", new Vector2Int(x, y));
            Host.Set(component, "_hitImage", hit);
            Host.Set(component, "_x2Effect", Child(nail, "X2Effect", Vector3.zero));
            Host.Set(component, "_x2Text", Child(nail, "X2Text", Vector3.zero));
            return component;
        }

        /// <summary>
        /// Returns six links in the order Right, BottomRight, BottomLeft, Left, TopLeft, TopRight.
        /// shift is 1 on odd rows because their nail i sits half a Step right of nail i in the rows
        /// beside them: from even (3, 0) the lower neighbours are (3, 1) and (2, 1), and from odd
        /// (3, 1) they are (4, 2) and (3, 2). Only the downward links of the last row can become
        /// Win.
        /// </summary>
        private static PathfinderItem[] Near(Vector2Int at, Dictionary<Vector2Int, GridNail> nails)
        {
            var shift = at.y % 2;
            return new[]
            {
                Link(PathfinderItem.Directions.Right, new Vector2Int(at.x + 1, at.y), nails, false),
                Link(PathfinderItem.Directions.BottomRight, new Vector2Int(at.x + shift, at.y + 1), nails, at.y == Rows - 1),
                Link(PathfinderItem.Directions.BottomLeft, new Vector2Int(at.x + shift - 1, at.y + 1), nails, at.y == Rows - 1),
                Link(PathfinderItem.Directions.Left, new Vector2Int(at.x - 1, at.y), nails, false),
                Link(PathfinderItem.Directions.TopLeft, new Vector2Int(at.x + shift - 1, at.y - 1), nails, false),
                Link(PathfinderItem.Directions.TopRight, new Vector2Int(at.x + shift, at.y - 1), nails, false)
            };
        }

        /// <summary>
        /// A missing key leaves nail null, which Unity's bool conversion treats as false. A found
        /// nail is NextPin; a missing one is Win when the flag is set and Out otherwise, so (-1, 1)
        /// from nail (0, 0) is Out.
        /// </summary>
        private static PathfinderItem Link(PathfinderItem.Directions direction, Vector2Int to, Dictionary<Vector2Int, GridNail> nails, bool win)
        {
            nails.TryGetValue(to, out var nail);
            var type = nail ? PathfinderItem.Types.NextPin : win ? PathfinderItem.Types.Win : PathfinderItem.Types.Out;
            return new PathfinderItem { Direction = direction, GridPos = to, Type = type, GridObject = nail };
        }

        /// <summary>
        /// Grid sits at the canvas origin, so the nail's local position inside Grid equals a
        /// position inside the canvas, and the gate is placed there plus the offset.
        /// </summary>
        private static PlinkoGate Gate(GameObject parent, string name, GridNail nail, Vector3 offset, Sprite[] rarities)
        {
            var gate = Child(parent, name, nail.transform.localPosition + offset);
            var component = gate.AddComponent<PlinkoGate>();
            Host.Set(component, "_relatedNail", nail);
            Host.Set(component, "_image", gate.AddComponent<Image>());
            Host.Set(component, "_kfText", Child(gate, "Kf", Vector3.zero).AddComponent<TextMeshProUGUI>());
            Host.Set(component, "_raritySprites", rarities);
            return component;
        }

        /// <summary>
        /// Builds the inactive ball template: the image sits on the Rotation child, and two down
        /// options, one side option and single bounce and start options set the move timings.
        /// </summary>
        private static PlinkoBall Ball(GameObject prefabs)
        {
            var ball = Child(prefabs, "Ball", Vector3.zero);
            var component = ball.AddComponent<PlinkoBall>();
            var rotation = Child(ball, "Rotation", Vector3.zero);
            var particles = Child(ball, "GoldParticles", Vector3.zero).AddComponent<ParticleSystem>();
            Host.Set(component, "_ballRotation", rotation.transform);
            Host.Set(component, "_downAnimationOptions", new[] { Options(0.3f, 20, 30, 0.3f, 0.5f), Options(0.32f, 15, 25, 0.4f, 0.6f) });
            Host.Set(component, "_sideAnimationOptions", new[] { Options(0.35f, 25, 35, 0.4f, 0.6f) });
            Host.Set(component, "_bounceAnimationOptions", Options(0.4f, 15, 25, 0.4f, 0.6f));
            Host.Set(component, "_startAnimationOptions", Options(0.2f, 10, 20, 0.4f, 0.6f));
            Host.Set(component, "_animator", ball.AddComponent<Animator>());
            Host.Set(component, "_ballImage", rotation.AddComponent<Image>());
            Host.Set(component, "_ballNormal", Sprite("Ball"));
            Host.Set(component, "_ballGold", Sprite("BallGold"));
            Host.Set(component, "_goldPS", particles);
            return component;
        }

        /// <summary>
        /// Arguments map in order to duration, midpoint Y minimum and maximum, then normalized
        /// midpoint X minimum and maximum.
        /// </summary>
        private static BallAnimationOptions Options(float duration, float yMin, float yMax, float xMin, float xMax)
        {
            return new BallAnimationOptions
            {
                Duration = duration,
                MidpointYMin = yMin,
                MidpointYMax = yMax,
                MidpointX_NormalizedMin = xMin,
                MidpointX_NormalizedMax = xMax
            };
        }

        /// <summary>
        /// The object name doubles as the model name the money bind is given, Balance or WinAmount.
        /// </summary>
        private static void Money(GameObject parent, string field, Vector3 position)
        {
            var text = Child(parent, field, position);
            Host.Set(text.AddComponent<TMPMoneyDataBind>(), "_textModelName", field);
        }
    }
}
