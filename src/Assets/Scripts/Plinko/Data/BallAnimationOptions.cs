/*
 * Serializable tuning for one ball flight arc: a duration plus min/max ranges for the control
 * point's height and normalized horizontal position, each re-sampled on every property read.
 */
using System;
using UnityEngine;

namespace SolreTec.Plinko.Data
{
    [Serializable]
    public struct BallAnimationOptions
    {
        public float Duration;
        
        [Space(5)]
        public float MidpointYMin;
        public float MidpointYMax;
        public float MidpointY => UnityEngine.Random.Range(MidpointYMin, MidpointYMax);
        
        [Space(5)]
        public float MidpointX_NormalizedMin;
        public float MidpointX_NormalizedMax;
        public float MidpointX_Normalized => UnityEngine.Random.Range(MidpointX_NormalizedMin, MidpointX_NormalizedMax);
    }
}
