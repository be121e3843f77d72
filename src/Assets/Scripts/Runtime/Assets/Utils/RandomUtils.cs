/*
 * Returns true with about the given probability: never for 0 or below, and always above 1.
 */
using UnityEngine;

namespace SolreTec.Piggy.Utils
{
    public static class RandomUtils
    {
        public static bool RandomBool(float probability = 0.5f)
        {
            return Random.Range(0f, 1f) < probability;
        }
    }
}
