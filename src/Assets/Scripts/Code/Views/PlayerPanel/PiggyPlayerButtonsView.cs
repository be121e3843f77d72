/*
 * Fades this player's buttons opposite to the income panel. On bind it reads the IncomePanelAlpha
 * field, which PiggyPlayerIncomeView writes, and it then follows the indexed
 * IncomePanelAlphaChanged event.
 */
using org.ElvoMex.Core;
using SolreTec.Common.Tools.Indexing;
using UnityEngine;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    public class PiggyPlayerButtonsView : AIndexedBinder
    {
        [SerializeField] private CanvasGroup _buttonsCanvas;
        
        public PiggyPlayerButtonsView()
        {
            AddAwake(new System.Action[]
            {
                AwakeThis,
            });
        }
        
        private void AwakeThis()
        {
            // The buttons start fully visible before any binding takes place.
            _buttonsCanvas.alpha = 1f;
        }

        protected override void Bind()
        {
            base.Bind();
            
            Model.EventManager.Bind<float>(CommonUtils.Event(Index, "IncomePanelAlphaChanged"), OnIncomePanelAlphaChanged);
            OnIncomePanelAlphaChanged(Model.Get<float>(CommonUtils.Field(Index, "IncomePanelAlpha"), 0f));
        }

        protected override void Unbind()
        {
            Model.EventManager.UnBind<float>(CommonUtils.Event(Index, "IncomePanelAlphaChanged"), OnIncomePanelAlphaChanged);
            
            base.Unbind();
        }
        
        private void OnIncomePanelAlphaChanged(float incomeAlpha)
        {
            // An income alpha of 0.3 gives buttons at 0.7, and the clamp keeps the result within
            // [0,1].
            _buttonsCanvas.alpha = Mathf.Clamp01(1f - incomeAlpha);
        }
    }
}
