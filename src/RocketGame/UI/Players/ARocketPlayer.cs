/*
 * Base for player-slot UI parts that follow a per-index status in the model: Bind subscribes to
 * this index's Status field and applies the current value at once, passing each state to every
 * IPlayerStateSubscriber below it, inactive ones included.
 */
using org.ElvoMex.Core;
using SolreTec.Common.Tools.Indexing;

namespace RocketGame.UI.Players
{
    public abstract class ARocketPlayer : Binder, IIndexed
    {
        public int Index { get; set; }

        /// <summary>
        /// Index must be set before this runs, because the field name is built from it only once.
        /// </summary>
        protected void Bind()
        {
            var field = CommonUtils.Field(Index, "Status");
            AutoBind<EPilotPlayerStateType>(Constants.OnChanged(field), SetState);
            SetState(Model.Get(field, EPilotPlayerStateType.Empty));
        }

        private void SetState(EPilotPlayerStateType state)
        {
            foreach (var subscriber in GetComponentsInChildren<IPlayerStateSubscriber>(true))
            {
                subscriber.SetState(state);
            }
        }
    }
}
