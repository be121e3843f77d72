/*
 * Runs a breadth-first search from a start nail to an end nail over each grid object's Near
 * neighbours, following only NextPin links in the four directions of Moves. The direction order is
 * reshuffled for every object expanded, so equally short paths vary between calls. The search
 * stops as soon as the end has been reached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolreTec.Plinko.Views.GridObjects
{
    public class PlinkoPathfinder : MonoBehaviour
    {
        private static readonly PathfinderItem.Directions[] Moves =
        {
            PathfinderItem.Directions.BottomLeft,
            PathfinderItem.Directions.BottomRight,
            PathfinderItem.Directions.Left,
            PathfinderItem.Directions.Right
        };

        public PathfinderItem[] FindPath(GridNail start, GridNail end)
        {
            var first = new PathfinderItem { GridPos = start.Position, Type = PathfinderItem.Types.NextPin, GridObject = start };
            var came = new Dictionary<AGridObject, (AGridObject From, PathfinderItem Item)> { [start] = (null, first) };
            var queue = new Queue<AGridObject>();
            queue.Enqueue(start);
            while (queue.Count > 0 && !came.ContainsKey(end))
            {
                var current = queue.Dequeue();
                foreach (var direction in Moves.OrderBy(_ => Random.value))
                {
                    var next = current.Near[direction];
                    if (next.Type != PathfinderItem.Types.NextPin || next.GridObject == null || came.ContainsKey(next.GridObject))
                    {
                        continue;
                    }

                    came[next.GridObject] = (current, next);
                    queue.Enqueue(next.GridObject);
                }
            }

            var path = new List<PathfinderItem>();
            // Walks back through From links from the end to the start, whose From is null,
            // inserting at the front so the result runs start to end. If the end was never
            // reached, the result holds only the start item.
            for (AGridObject item = came.ContainsKey(end) ? end : start; item != null; item = came[item].From)
            {
                path.Insert(0, came[item].Item);
            }

            return path.ToArray();
        }
    }
}
