/*
 * Entering FreeGames disables the Drop button and sets IsFreeGameMode. An FSMStopFreeGames event,
 * delivered through FSM.Invoke while this state is current, clears the mode and returns to Play.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;

namespace SolreTec.Plinko
{
    public class SPlinkoFreeGames : FSMState
    {
        public override string StateName => "FreeGames";

        public SPlinkoFreeGames()
        {
            AddEnter(EnterThis);
            Bind<object>("FSMStopFreeGames", _ => Stop());
        }

        private void EnterThis()
        {
            Model.Set(Constants.BtnEnable("Drop"), false);
            Model.Set("IsFreeGameMode", true);
        }

        private void Stop()
        {
            Model.Set("IsFreeGameMode", false);
            Parent.Change("Play");
        }
    }
}
