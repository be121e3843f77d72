/*
 * Calls OnShow whenever this element's place fires PlayerPanelVisualChanged with true, and ignores
 * false. The event key is built from Index, and AIndexedBinder unbinds under the old index before
 * rebinding, so the handler listens to one place at a time.
 */
using org.ElvoMex.Core;
using SolreTec.Common.Tools.Indexing;

namespace SolreTec.Piggy.Models.Player
{
    public abstract class PlayerOuterElementAbstract : AIndexedBinder
    {
        protected override void Bind()
        {
            base.Bind();
            Model.EventManager.Bind<bool>(CommonUtils.Event(Index, "PlayerPanelVisualChanged"), OnPlayerPanelVisualChanged);
        }

        protected override void Unbind()
        {
            Model.EventManager.UnBind<bool>(CommonUtils.Event(Index, "PlayerPanelVisualChanged"), OnPlayerPanelVisualChanged);
            base.Unbind();
        }

        private void OnPlayerPanelVisualChanged(bool visible)
        {
            if (visible)
            {
                OnShow();
            }
        }

        protected virtual void OnShow()
        {
        }
    }
}
