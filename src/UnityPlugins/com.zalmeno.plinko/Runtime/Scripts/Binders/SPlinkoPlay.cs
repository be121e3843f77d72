/*
 * Entering Play re-enables the Drop button by setting the BtnDropEnable flag to true.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;

namespace SolreTec.Plinko
{
    public class SPlinkoPlay : FSMState
    {
        public override string StateName => "Play";

        public SPlinkoPlay()
        {
            AddEnter(() => Model.Set(Constants.BtnEnable("Drop"), true));
        }
    }
}
