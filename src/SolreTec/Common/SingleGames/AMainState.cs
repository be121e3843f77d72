/*
 * Gives main game states a shared FSMState base, passing an optional DynamicModel through to it.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;

namespace SolreTec.Common.SingleGames
{
    public abstract class AMainState : FSMState
    {
        protected AMainState(DynamicModel model = null) : base(model)
        {
        }
    }
}
