/*
 * Plays a particle system and, through a path from the MonoBehaviourPath base, registers a
 * callback after a wait of the system's main duration.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using SolreTec.Common;
using UnityEngine;

namespace SolreTec.Piggy.Tools
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleSystemPathAdapter : MonoBehaviourPath
    {
        [SerializeField] private ParticleSystem _particleSystem;
        public  ParticleSystem ParticleSystem => _particleSystem;

        void Awake()
        {
            // When nothing is assigned in the inspector, this falls back to the ParticleSystem
            // that RequireComponent puts on the same object.
            if (!_particleSystem)
                _particleSystem = GetComponent<ParticleSystem>();
        }

        public CPath PlayAndSetOnStop(Action onStop)
        {
            _particleSystem.Play();
            // The wait is main.duration, not the particle lifetimes, so particles may still be
            // visible when onStop runs.
            return CreateNewPath(false)
                .Wait(_particleSystem.main.duration)
                .Stop(() => onStop?.Invoke());
        }
    }
}
