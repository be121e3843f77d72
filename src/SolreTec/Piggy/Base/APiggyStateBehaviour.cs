/*
 * Reacts to changes of the model's State by reducing each one to playing or not playing, and calls
 * SetPlayState or SetWinState only when that flips; a null state counts as not playing.
 */
using org.ElvoMex.Core;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Piggy.Base
{
    public abstract class APiggyStateBehaviour : Binder
    {
        /// <summary>
        /// Nullable so that the first notification always dispatches, whichever way it goes.
        /// </summary>
        private bool? _isPlay;

        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind<MwGameState>(Constants.OnChanged("State"), OnStateChanged);
        }

        private void OnStateChanged(MwGameState state)
        {
            var isPlay = state?.Status == PEventGameState.Play;
            if (_isPlay == isPlay)
            {
                return;
            }

            _isPlay = isPlay;
            if (isPlay)
            {
                SetPlayState();
            }
            else
            {
                SetWinState();
            }
        }

        protected abstract void SetPlayState();

        protected abstract void SetWinState();
    }
}
