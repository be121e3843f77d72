/*
 * Launches a series of pooled particle views from one point to another at fixed intervals. Awake
 * creates the pool and preloads it. CollectAnimated launches one view at once, or adds a path
 * action that releases views as elapsed path time passes each interval. Each view is reparented,
 * placed, scaled and flown. Its first callback forwards onParticleFlyEnd, and its second returns
 * the view to the pool and then forwards onParticleFlyAfterEnd.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using SolreTec.ObjectPool;
using SolreTec.Piggy.Views.Wheel;
using UnityEngine;

namespace SolreTec.Piggy.Tools
{
    public class ParticlesQueueFlyController : MonoBehaviourPath
    {
        [SerializeField] private PiggyParticlesFlyView _particlesPrefab;
        private GameObjectPool<PiggyParticlesFlyView> _particlesPool;
        
        void Awake()
        {
            _particlesPool = new GameObjectPool<PiggyParticlesFlyView>(_particlesPrefab, transform);
            _particlesPool.PreloadAsync(10, 10);
        }

        public void CollectAnimated(Vector3 startPointGlobal, Vector3 endPointGlobal, Transform particlesContainer,
            float flyTime, int flyCount, float flyInterval, float needScale = 1f,
            Action onParticleFlyEnd = null, Action onParticleFlyAfterEnd = null, Vector2? customControlDelta = null)
        {
            // With a count of 1 no schedule is needed. With a count of 0 or less, nothing is
            // launched, because the loop never runs and the action ends on its first tick.
            if (flyCount == 1)
            {
                FlyNextParticle();
                return;
            }
            
            // This is the time of the last launch. For example, 5 views every 0.2 s gives 0.8,
            // with launches at 0, 0.2, 0.4, 0.6 and 0.8.
            var totalTime = (flyCount - 1) * flyInterval;
            var launchedCount = 0;
            CreateNewPath(false).Add(new DPathActionContext(p =>
            {
                var dTime = p.DeltaF;
                
                // Every launch whose time has passed is released here, so one long frame can
                // release several views.
                while (launchedCount < flyCount && launchedCount * flyInterval <= dTime)
                {
                    FlyNextParticle();
                    launchedCount++;
                }

                // The action ends once elapsed time reaches the last launch time. The loop above
                // has already released that final view in the same tick.
                return dTime < totalTime ? Status.Continue : Status.Now;
            }));
            
            void FlyNextParticle()
            {
                var nextParticle = _particlesPool.Rent();
                nextParticle.transform.SetParent(particlesContainer);
                nextParticle.transform.position = startPointGlobal;
                nextParticle.Scale = needScale;
                nextParticle.CollectAnimated(endPointGlobal, flyTime, () =>
                {
                    onParticleFlyEnd?.Invoke();
                }, () =>
                {
                    // The view goes back to the pool before the caller's after-end callback runs.
                    _particlesPool.Return(nextParticle);
                    onParticleFlyAfterEnd?.Invoke();
                }, customControlDelta);
            }
        }
    }
}
