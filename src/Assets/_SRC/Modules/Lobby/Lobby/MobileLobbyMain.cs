/*
 * Starts the mobile lobby scene. Awake gives Settings a fresh model. Start decides whether login
 * is available, creates the lobby client and makes it the main client's handler, builds the
 * polling updater, registers the lobby, auth and name-change states in a machine named MAIN, and
 * starts it at Init. Each frame advances the state machine and then the updater by the frame
 * delta, and destroy disposes the updater so it unbinds its events.
 */
using SolreTec.Common;
using SolreTec.Common.Internal.Client;
using SolreTec.RocketGameMobile._SRC.MobileLaunch.States;
using SolreTec.TestBots;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Tools;
using UnityEngine;

namespace SolreTec.RocketGameMobile.Lobby
{
    public class MobileLobbyMain : Binder
    {
        private GameUpdater _gameUpdater;
        private DeviceNamesUpdater _deviceNamesUpdater;
        public MobileLobbyMain()
        {
            AddAwake(AwakeThis);
            AddStart(StartThis);
            AddUpdate(UpdateThis);
            AddDestroy(DestroyThis);
        }

        private void AwakeThis()
        {
            // Created in Awake so the model exists before any Start method reads or binds to it.
            Settings.Model = new SimpleModel();
        }

        private void StartThis()
        {
            // Login is enabled only for English; SSettingsLobbyM checks this flag before handling
            // Login and Logout.
            GlobalModelFields.DisableLoginSystem = GlobalModelFields.Language != "en";
            
            Settings.Model.Set("GameClient", GlobalModelFields.MainGameClient);
            var lobbyClient = new MobileLobbyGameClient(Settings.Model, GlobalModelFields.MainGameClient); 
            // Stored under LobbyGameClient, where MobileLobbyUpdater looks the client up on each
            // request.
            Settings.Model.Set("LobbyGameClient", lobbyClient);

            GlobalModelFields.MainGameClient.ClientHandler = lobbyClient;
            // Kept in a field so UpdateThis can advance it and DestroyThis can dispose it.
            _gameUpdater = new MobileLobbyUpdater(Settings.Model, GlobalModelFields.MainGameClient);
            
            // States are found by their StateName, such as Ready or ScanQr, when a state calls
            // Parent.Change.
            Settings.Fsm = new org.ElvoMex.Core.FiniteStateMachine.FSM();
            Settings.Fsm.Name = "MAIN";

            Settings.Fsm.Add(new SInitLobbyM());
            Settings.Fsm.Add(new SReadyLobbyM());
            Settings.Fsm.Add(new SScanQrLobbyM());
            Settings.Fsm.Add(new SScanQrRequiringLobbyM());
            Settings.Fsm.Add(new SAllBalancesLobbyM());
            Settings.Fsm.Add(new SBalanceChangedMessageLobbyM());
            Settings.Fsm.Add(new SSettingsLobbyM());
            Settings.Fsm.Add(new SErrorMessageLobbyM());
            Settings.Fsm.Add(new SCheckBalanceLobbyM());
            
            Settings.Fsm.Add(new SMobileAuthWindow());
            Settings.Fsm.Add(new SMobileLaunchRegister());
            Settings.Fsm.Add(new SMobileLaunchGetOtp());
            
            Settings.Fsm.Add(new SChangeNameLobbyM());
            
            Settings.Fsm.Start("Init");
        }
        
        protected void UpdateThis()
        {
            // The null checks cover frames that run before Start has built the machine and the
            // updater.
            Settings.Fsm?.DoUpdate(Time.deltaTime);
            _gameUpdater?.DoUpdate(Time.deltaTime);
        }

        private void DestroyThis()
        {
            _gameUpdater.Dispose();
        }
    }
}
