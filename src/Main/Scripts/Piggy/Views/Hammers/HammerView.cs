/*
 * Drives one hammer's show and hide state and passes its Index down to every IIndexed component
 * beneath it. When the indexed "UpdateHammerOnPiggyBreak" event fires, it waits briefly, raises
 * "HideScore" and plays the hide animation. "ResetHammerView", Bind and OnShow all return it to
 * the shown state. The _isSetToHide and _wasHidden flags keep each animation from replaying while
 * it is already in effect.
 */
using System;
using System.Collections.Generic;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Common.Tools.Indexing;
using SolreTec.Piggy.Models.Player;
using SolreTec.Piggy.Views.PlayerPanel;
using org.ElvoMex.Core;
using org.ElvoMex.Tools.Anims.AnimCore;
using UnityEngine;

namespace SolreTec.Piggy.Views.Hammers
{
    public class HammerView : PlayerOuterElementAbstract
    {
        [SerializeField]
        private CanvasGroup _hammerCanvas;
        
        [Space]
        [SerializeField]
        private AxAnim _showHammerAnim;

        [SerializeField]
        private AxAnim _hideHammerAnim;

        /// <summary>
        /// Filled once from the children, inactive ones included, by TrySetupIndexed; later Binds
        /// reuse the same list.
        /// </summary>
        private List<IIndexed> _indexedSubscribers = new List<IIndexed>();
        
        private bool _isSetToHide;
        private bool _wasHidden;
        
        private const float WAIT_UPDATE_HAMMER_ON_BREAK = 0.35f;
        
        protected override void Bind()
        {
            // Runs on every Bind, so a changed Index is pushed to the children again.
            TrySetupIndexed();
            SetIndexToComponents();
            Model.EventManager.Bind(CommonUtils.Event(Index, "UpdateHammerOnPiggyBreak"), UpdateHammerOnPiggyBreak);
            Model.EventManager.Bind(CommonUtils.Event(Index, "ResetHammerView"), ResetView);

            ResetView();
            
            base.Bind();
        }

        protected override void Unbind()
        {
            base.Unbind();
            Model.EventManager.UnBind(CommonUtils.Event(Index, "UpdateHammerOnPiggyBreak"), UpdateHammerOnPiggyBreak);
            Model.EventManager.UnBind(CommonUtils.Event(Index, "ResetHammerView"), ResetView);
        }

        protected override void OnShow()
        {
            base.OnShow();
            ResetView();
        }

        private void ResetView()
        {
            Path.StopPath();
            _isSetToHide = false;

            // The show animation plays only after a hide, so resetting a hammer that is already
            // shown does not replay it.
            if (_wasHidden)
            {
                _hideHammerAnim.Stop();
                _showHammerAnim.Play();

                _wasHidden = false;
            }
        }

        private void SetIndexToComponents()
        {
            foreach (var indexed in _indexedSubscribers)
                indexed.Index = Index;
        }

        private void TrySetupIndexed()
        {
            if (_indexedSubscribers.Count > 0) return;
            GetComponentsInChildren(true, _indexedSubscribers);
            // GetComponentsInChildren also returns this object's own components, so the hammer
            // removes itself and never assigns its own Index here.
            _indexedSubscribers.Remove(this);
        }

        private void UpdateHammerOnPiggyBreak()
        {
            if (!gameObject.activeSelf) return;
            // A second break while the hide is pending or done is ignored; only ResetView clears
            // this flag.
            if (_isSetToHide) return;
            _isSetToHide = true;

            Path.StopPath();
            Path.Wait(WAIT_UPDATE_HAMMER_ON_BREAK)
                .Action(() => { Model.EventManager.Invoke(CommonUtils.Event(Index, "HideScore")); })
                .Action(() =>
                {
                    // Checked again because a ResetView during the wait clears _isSetToHide, and
                    // _wasHidden prevents the hide animation from replaying.
                    if (_isSetToHide && !_wasHidden)
                    {
                        _showHammerAnim.Stop();
                        _hideHammerAnim.Play();

                        _wasHidden = true;
                    }
                });
        }
    }
}
