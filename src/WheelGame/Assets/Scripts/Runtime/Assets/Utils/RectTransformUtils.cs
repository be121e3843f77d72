/*
 * Extension helpers that pick a random point inside a RectTransform and count a transform's active
 * children.
 */
using UnityEngine;

namespace SolreTec.Piggy.Utils
{
    public static class RectTransformUtils
    {
        /// <summary>
        /// Return random position (LOCAL)
        /// </summary>
        public static Vector2 GetRandomInsidePoint(this RectTransform rectTransform)
        {
            var min = rectTransform.rect.min;
            var max = rectTransform.rect.max;
            
            // The point is in the rect's local space. For example, a 100 by 50 rect pivoted at its
            // centre gives x in -50..50 and y in -25..25.
            return new Vector2(Random.Range(min.x, max.x), Random.Range(min.y, max.y));
        }
        
        public static int GetActiveChildrenCount(this Transform transform)
        {
            // A null or destroyed transform counts as zero.
            if (!transform)
                return 0;

            if (transform.childCount == 0)
                return 0;

            int activeCount = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                
                if (!child)
                    continue;

                if (!child.gameObject)
                    continue;

                // Only activeSelf is checked, so an active child under an inactive parent still
                // counts.
                if (child.gameObject.activeSelf)
                {
                    activeCount++;
                }
            }

            return activeCount;
        }
    }
}
