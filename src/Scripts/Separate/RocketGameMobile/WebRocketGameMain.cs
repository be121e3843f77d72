/*
 * Web main game that reuses the rocket main flow but swaps in its own Init and GameBlocked states.
 * It returns to the mobile lobby scene on the lobby button event. It builds the game client with
 * the mobile module, so balances take the mobile path.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using RocketGame.FsmMain;
using SolreTec.Common.Internal.Client;
using SolreTec.RocketGame.InternalRocket;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGameMobile
{
    public class WebRocketGameMain : RocketGameMain
    {
        protected override void CreateFsm(FSM fsm)
        {
            base.CreateFsm(fsm);
			fsm.Replace(new SRocketInit(Model), "Init");
            fsm.Replace(new SRocketGameBlockedWeb(), "GameBlocked");
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind("OnLobbyButtonClick", OnLobbyButtonClick);
        }

        protected override IGameClientHandler CreateRocketGameClient(
            DynamicModel model, IGameClientMainRequester client)
        {
            // The mobile module is the only extra module passed to the client.
            return new RocketGameClient(model, client, new MiddlewareConverterRocket(),
                PModule.Rocket,
                new() { new MobileGameClientRocketModule(model) });
        }
        
        private void OnLobbyButtonClick() 
        {
            SceneLogger.ChangeScene("Mobile_Lobby");
        }
    }
}
