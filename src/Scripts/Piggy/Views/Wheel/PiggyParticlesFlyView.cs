/*
 * Plays a particle burst and flies this view's own transform along a quadratic Bezier curve to a
 * world point, with the waits, callbacks and motion all queued on the inherited Path.
 * CollectAnimated queues these steps in order: an optional pre-delay, particle start, an optional
 * show delay, the flight, onFlyEnd, an optional end delay, then afterFlyEnd. The flight's start,
 * end and control points are computed when that step runs, not when it is queued, so any moves
 * made during the waits are taken into account. Dispose stops the queue remembered from the last
 * CollectAnimated call.
 */
using System;
using Coffee.UIExtensions;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using SolreTec.Piggy.Utils;
using UnityEngine;

namespace SolreTec.Piggy.Views.Wheel
{
    public class PiggyParticlesFlyView : MonoBehaviourPath, IDisposable
    {
        [SerializeField]
        private UIParticle _particleSystem;
        [Space]
        [SerializeField]
        private float _waitBeforeShowTime = 0.2f;
        [SerializeField]
        private float _waitShowTime = 0.8f;
        [Space]
        [SerializeField]
        private float _waitOnEndTime;

        [SerializeField] 
        private Vector2 _controlDelta =  new Vector2(0,250f);
        
        [Space]
        [SerializeField]
        private ParticleSystem[] _playerPartParticles;
        
        /// <summary>
        /// The Path captured by the last CollectAnimated call, kept so Dispose can stop it.
        /// </summary>
        private CPath _flyStarPath;
        
        public float Scale
        {
            get => _particleSystem.scale;
            set => _particleSystem.scale = value;
        }
        
        /// <summary>
        /// The getter reads the first player-part particle's X scale as the shared scale, or
        /// returns 1 when there are none. The setter applies the value uniformly to every
        /// player-part particle.
        /// </summary>
        public float PlayerPartScale
        {
            get
            {
                if (_playerPartParticles == null || _playerPartParticles.Length == 0)
                {
                    return 1f;
                }
                
                return _playerPartParticles[0].transform.localScale.x;
            }
            
            set
            {
                if (_playerPartParticles.Length <= 0)
                {
                    return;
                }
                
                var scale = new Vector3(value,value,value);
                foreach (var playerPartParticle in _playerPartParticles)
                {
                    playerPartParticle.transform.localScale = scale;
                }
            }
        }
        
        public void ResetGraphics()
        {
            _particleSystem.Clear();
            _particleSystem.Stop();
        }

        public void CollectAnimated(Vector3 endPointGlobal, float flyTime, Action onFlyEnd = null,
                                    Action afterFlyEnd = null, Vector2? customControlDelta = null)
        { 
            // Clears steps left from an earlier run, so a reused view starts a fresh sequence.
            Path.StopPath();
            _flyStarPath = Path;
            // A zero or negative duration skips the wait step entirely.
            if (_waitBeforeShowTime > 0f)
            {
                Path.Wait(_waitBeforeShowTime);
            }
            
            Path.Action(ShowStarAnim);
            
            if (_waitShowTime > 0f)
            {
                Path.Wait(_waitShowTime);
            }
            
            // onFlyEnd fires right after the flight, before _waitOnEndTime; afterFlyEnd fires
            // after that wait.
            AddFlyToPositionAnimation(endPointGlobal, flyTime, customControlDelta);
            Path.Action(() => onFlyEnd?.Invoke());

            if (_waitOnEndTime > 0f)
            {
                Path.Wait(_waitOnEndTime);
            }
            
            Path.Action(() => afterFlyEnd?.Invoke());
        }
        
        private void ShowStarAnim()
        {
            _particleSystem.Play();
        }
        
        private void AddFlyToPositionAnimation(Vector3 endPointGlobal, float flyTime, Vector2? customControlDelta = null)
        {
            // Both closures capture these locals. The first step overwrites them, so the easing
            // step reads values computed when the flight starts.
            var startPos = transform.localPosition;
            var endPos = startPos;
            Vector3 controlPos = startPos;
            
            Path.Add(() =>
            {
                startPos = transform.localPosition;
                // Converts the world target into the parent's local space, because the animation
                // drives localPosition.
                endPos = transform.parent.InverseTransformPoint(endPointGlobal);

                var delta = customControlDelta ?? _controlDelta;
                // The control point is the midpoint shifted by delta in X and Y only. For example,
                // start (0,0), end (200,100) and delta (0,250) give control (100,300), which bows
                // the arc upward.
                controlPos = new Vector3((startPos.x + endPos.x) * 0.5f + delta.x, (startPos.y + endPos.y) * 0.5f + delta.y, (startPos.z + endPos.z) * 0.5f);

                return Status.Immediately;
            });
            
            // Sine ease-in-out maps elapsed time to progress from 0 to 1 over flyTime, and each
            // tick places the transform at that progress along the curve.
            PathUtils.EasingSineEaseInOut(Path, flyTime, 0f, 1f, progress =>
            {
                transform.localPosition = MathUtils.Bezier2(startPos, controlPos, endPos, progress);
            });    
        }

        public void Dispose()
        {
            _flyStarPath?.StopPath();
            _flyStarPath = null;
        }
    }
}
