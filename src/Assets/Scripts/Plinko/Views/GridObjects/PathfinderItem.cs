/*
 * A serializable link from a grid cell to one neighbour: its direction on a six-neighbour layout,
 * its grid coordinate, and what lies there (another pin, the outside of the board, or a win slot).
 * It also holds the object itself. The helper properties group the two right-or-down and the two
 * left-or-down directions.
 */
using UnityEngine;

namespace SolreTec.Plinko.Views.GridObjects {

    [System.Serializable]
    public struct PathfinderItem {
        public enum Directions {
            Right,
            BottomRight,
            BottomLeft,
            Left,
            TopLeft,
            TopRight
        }

        public enum Types {
            NextPin,
            Out,
            Win
        }

        public Directions Direction;
        public Vector2Int GridPos;
        [Space(5f)]
        public Types Type;

        public AGridObject GridObject;
        public bool IsBottomRight => Direction == Directions.BottomRight;
        public bool IsRight => Direction == Directions.Right;
        public bool IsRightOrDown { get => IsBottomRight || IsRight; }
        public bool IsBottomLeft => Direction == Directions.BottomLeft;
        public bool IsLeft => Direction == Directions.Left;
        public bool IsLeftOrDown { get => IsBottomLeft || IsLeft; }
    }
}
