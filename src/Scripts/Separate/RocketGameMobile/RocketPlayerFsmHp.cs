/*
 * Builds the player state machine from the base one and adds a WaitNextRound state. It then swaps
 * the Ready, Wait, Bet and Play states for the web variants defined alongside.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using RocketGame.FsmPlayer;

namespace SolreTec.RocketGameMobile
{
    /// <summary>
    /// Конечный автомат игрока (ЮЗЕРА) в главной игре
    /// </summary>
    public class RocketPlayerFsmHp : RocketPlayerMain
    {
        protected override FSM CreatePlayerFsm(int playerIndex)
        {
            var fsm = base.CreatePlayerFsm(playerIndex);
            fsm.Add(new SPRocketWaitNextRoundWeb(playerIndex, Model), "");
            fsm.Replace(new SPRocketReadyWeb(playerIndex, Model), "");
            fsm.Replace(new SPRocketWaitWeb(playerIndex, Model), "");
            fsm.Replace(new SPRocketBetWeb(playerIndex, Model), "");
            fsm.Replace(new SPRocketPlayWeb(playerIndex, Model), "");
            return fsm;
        }
    }
}
