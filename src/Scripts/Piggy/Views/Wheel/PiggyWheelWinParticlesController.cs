/*
 * When "OnWheelSpinEnd" arrives with a player index, flies a trail particle from this object to
 * that player's balance anchor, then raises that player's "AnimateBalanceOffsetReset" event. If
 * the player has no anchor, the event is raised at once with no particles. The particle prefab
 * comes from the player color collection, with a default as fallback. Instances come from a pool
 * that is created with the particles container, which is read from the model at start and updated
 * on "OnParticlesContainerChanged".
 */
using System.Collections.Generic;
using SolreTec.Piggy.Colors;
using SolreTec.Piggy.Data;
using SolreTec.Piggy.Utils;
using UnityEngine;

namespace SolreTec.Piggy.Views.Wheel
{
    public class PiggyWheelWinParticlesController : org.ElvoMex.Core.Binder
    {
        [SerializeField] private PiggyParticlesFlyView _trailParticlesPrefabDefault;
        [SerializeField] private PlayerColorUIParticlesCollection _trailParticlesCollections;
        
        private Transform _particlesContainer;
        
        private const float FLY_TO_BALANCE_TIME = .7f;
        private const float TAKE_REWARD_ANIM_TIME = .5f;

        protected override void BindOnStart()
        {
            base.BindOnStart();
            
            AutoBind<Transform>("OnParticlesContainerChanged", OnChangeParticlesContainer);
            
            // Uses a container that was already set in the model before binding, because the event
            // only reports later changes.
            OnChangeParticlesContainer(Model.Get<Transform>("ParticlesContainer", null));
            
            Model.EventManager.Bind<int>("OnWheelSpinEnd", FlyParticlesToBalance);
        }

        private void OnChangeParticlesContainer(Transform particlesContainer)
        {
            // Unity's bool check treats both null and destroyed transforms as missing, so
            // _particlesContainer is left unchanged in either case.
            if (!particlesContainer)
            {
                return;
            }

            _particlesContainer = particlesContainer;
            // The pool is created only once, with the first valid container. Later containers only
            // change the parent passed to each Rent.
            if (_trailParticlesPool == null)
            {
                _trailParticlesPool = new ObjectPool.PoolObjectList<PiggyParticlesFlyView, PiggyParticlesFlyView>(_particlesContainer, x=> x);
            }
        }
        
        /// <summary>
        /// Holds the particles that are currently in flight: each is added when rented and removed
        /// in its finish callback.
        /// </summary>
        private readonly List<PiggyParticlesFlyView> _trailFlyParticles = new List<PiggyParticlesFlyView>();
        private ObjectPool.PoolObjectList<PiggyParticlesFlyView, PiggyParticlesFlyView> _trailParticlesPool;
        
        private void FlyParticlesToBalance(int playerIndex)
        {
            var balanceTransform = Model.Get<Transform>(playerIndex.Field("BalanceAnchor"), null);

            if (!balanceTransform)
            {
                // Without an anchor the balance reset still runs with the same arguments; only the
                // flight is skipped.
                Model.EventManager.Invoke((playerIndex).Event("AnimateBalanceOffsetReset"), EPiggyBalanceOffset.TakeBonusWheel, playerIndex, true, TAKE_REWARD_ANIM_TIME);
                return;
            }

            PiggyParticlesFlyView trailParticlesPrefab;
            var playerTrailParticles = _trailParticlesCollections.GetParticle(playerIndex);
            if (playerTrailParticles)
            {
                trailParticlesPrefab = playerTrailParticles.GetComponent<PiggyParticlesFlyView>();
            }
            else
            {
                trailParticlesPrefab = _trailParticlesPrefabDefault;
            }
            
            // The prefab also serves as the pool key, so the return below passes the same prefab
            // that was used here.
            var trailParticles = _trailParticlesPool.Rent(trailParticlesPrefab, _particlesContainer);
            trailParticles.transform.position = transform.position;
            trailParticles.ResetGraphics();
            // Falls back to a scale of 1 when the model has no "PlayerListScale".
            trailParticles.PlayerPartScale = Model.GetFloat("PlayerListScale", 1f);
            
            _trailFlyParticles.Add(trailParticles);
            
            // The first callback raises the balance reset for this player. The second returns the
            // instance to the pool and drops it from the in-flight list.
            trailParticles.CollectAnimated(balanceTransform.position, FLY_TO_BALANCE_TIME, () =>
            {
                Model.EventManager.Invoke((playerIndex).Event("AnimateBalanceOffsetReset"), EPiggyBalanceOffset.TakeBonusWheel, playerIndex, true, TAKE_REWARD_ANIM_TIME);
            }, () =>
            {
                _trailParticlesPool.Return(trailParticlesPrefab, trailParticles);
                _trailFlyParticles.Remove(trailParticles);
            });
        }
    }
}
