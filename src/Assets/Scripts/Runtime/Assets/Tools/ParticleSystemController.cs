/*
 * Plays, stops or clears two inspector-assigned groups of particle systems together. The groups
 * behave differently only on Stop: the first is stopped with its live particles removed at once,
 * and the second only stops emitting. A null array is skipped.
 */
using UnityEngine;

namespace SolreTec.Piggy.Tools
{
    public class ParticleSystemController : MonoBehaviour
    {
        [SerializeField] private ParticleSystem[] _fullStopParticles;
        [SerializeField] private ParticleSystem[] _stopEmitParticles;
        
        public void Play()
        {
            if (_fullStopParticles != null)
            {
                foreach (var pSystem in _fullStopParticles)
                    pSystem.Play();
            }

            if (_stopEmitParticles != null)
            {
                foreach (var pSystem in _stopEmitParticles)
                    pSystem.Play();
            }
        }

        public void Stop()
        {
            if (_fullStopParticles != null)
            {
                foreach (var pSystem in _fullStopParticles)
                    pSystem.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }

            if (_stopEmitParticles != null)
            {
                foreach (var pSystem in _stopEmitParticles)
                    pSystem.Stop(false, ParticleSystemStopBehavior.StopEmitting);
            }
        }
        
        /// <summary>
        /// Clear removes the live particles from both groups without stopping emission. It also
        /// uses Unity's default that reaches child systems.
        /// </summary>
        public void Clear()
        {
            if (_fullStopParticles != null)
            {
                foreach (var pSystem in _fullStopParticles)
                    pSystem.Clear();
            }

            if (_stopEmitParticles != null)
            {
                foreach (var pSystem in _stopEmitParticles)
                    pSystem.Clear();
            }
        }
    }
}
