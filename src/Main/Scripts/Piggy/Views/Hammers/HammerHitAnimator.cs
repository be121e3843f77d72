/*
 * Plays a hammer's hit animation when its indexed "HammerHit" event fires, then reports the
 * outcome. A positive win raises the indexed "GotScore" event and a "PiggyHit" event that asks for
 * a hole. A win of zero or less raises only "PiggyHit", without a hole. While bound, the hit
 * impact RectTransform is published to the model under an indexed field, and Unbind removes both
 * that field and the subscription.
 */
using System;
using System.Collections.Generic;
using SolreTec.Common.GameComponents.BalanceOffsetLogic;
using SolreTec.Common.Tools.Indexing;
using org.ElvoMex.Core;
using SolreTec.Piggy.Models.Player;
using SolreTec.Piggy.Tools.Anims;
using UnityEngine;

namespace SolreTec.Piggy.Views.Hammers
{
    public class HammerHitAnimator : AIndexedBinder
    {
        [SerializeField]
        private AxUnityAnimator _hammerAnimator;

        [SerializeField]
        private RectTransform _hitImpactTransform;

        private const string IDLE = "idle";
        private const string HIT = "hit";
        
        /// <summary>
        /// Shared by all instances; PlayHit plays HIT and then IDLE as one sequence.
        /// </summary>
        private static readonly Dictionary<string, AnimationStateData> _animations = new Dictionary<string, AnimationStateData>
        {
            {IDLE, new AnimationStateData(IDLE, 0)}
            , {HIT, new AnimationStateData(HIT, 0.2f)}
        };
        
        protected BalanceOffsetStorage BalanceOffsetStorage => Model.Get(CommonUtils.FieldBalance(Index, nameof(BalanceOffsetStorage)), (BalanceOffsetStorage) null);
        
        protected override void Bind()
        {
            Model.EventManager.Bind<long>(CommonUtils.Event(Index, "HammerHit"), PlayHit);
            Model.Set(CommonUtils.Field(Index, "HitImpactTransform"), _hitImpactTransform);
            base.Bind();
        }

        protected override void Unbind()
        {
            base.Unbind();
            Model.EventManager.UnBind<long>(CommonUtils.Event(Index, "HammerHit"), PlayHit);
            Model.Remove(CommonUtils.Field(Index, "HitImpactTransform"));
        }

        public void PlayHit(long win)
        {
            // Stops whatever sequence is still running before starting the new one, so a quick
            // second hit begins from the HIT state.
            _hammerAnimator.Stop();
            _hammerAnimator
                .PlaySequence(_animations[HIT], _animations[IDLE])
                .InsertActionOnStop(() =>
                {
                    // The stop action is cleared first, so this callback runs once for this hit
                    // and not again when the animator later stops.
                    _hammerAnimator.ResetStopAction();
                    if (win > 0)
                    {
                        OnGotScore(win);
                        ShowPiggyHit(true);
                        return;
                    }

                    ShowPiggyHit(false);
                }, false);
        }
          
        private void OnGotScore(long win)
        {
            Model.EventManager.Invoke(CommonUtils.Event(Index, "GotScore"), win);
        }

        private void ShowPiggyHit(bool needHole)
        {
            // Unlike the other events, "PiggyHit" carries no index; receivers can tell hammers
            // apart only by the impact position passed with it.
            Model.EventManager.Invoke("PiggyHit", _hitImpactTransform.position, needHole);
        }
    }
}
