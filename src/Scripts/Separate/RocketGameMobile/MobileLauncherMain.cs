/*
 * Startup step that waits for both a delay and app initialisation before leaving the scene. It
 * then sets the player's name and opens the lobby, or the main game scene when the client config
 * has the lobby off. A looping call keeps retrying the scene change until both conditions hold.
 * The delayed call sets PlayerNameBlocked and also makes one attempt itself.
 */
using org.ElvoMex.Core;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Tools;

namespace SolreTec.RocketGameMobile
{
    public class MobileLauncherMain : MonoBehaviourTool
    {
        private bool _delayDone;

        public MobileLauncherMain()
        {
            AddStart(Init);
            AddOne(DelayFinish, 1f);
            AddLoop(LoadLobby, 0.1f, 1f);
        }

        private void DelayFinish()
        {
            _delayDone = true;
            GlobalModel.Set("PlayerNameBlocked", true);
            LoadLobby();
        }

        private void Init()
        {
            GlobalModelFields.DisableLoginSystem = GlobalModelFields.Language != "en";
        }

        private void LoadName()
        {
            //load/generate profile
            var nickname = DataSaver.Load<string>("PlayerName", false);
            
            if (string.IsNullOrEmpty(nickname))
            {
                var key = GlobalModelFields.Services.TokenService.Token.ToKeyString();
                // With no saved name, a translated label is filled with a checksum of the token
                // key, zero-padded to five digits.
                nickname = Text.Get("app.game.other_player_num", $"{CRC16.ComputeChecksum(key):00000}");
            }
            
            GlobalModel.Set("PlayerName", nickname);
        }

        private void LoadLobby()
        {
            if (_delayDone && Startup.IsInitialized)
            {
                LoadName();
                
                SceneLogger.ChangeScene(GlobalModelFields.ClientCfg.EnableLobby ? "Mobile_Lobby" : GlobalModelFields.ClientCfg.MainGameScene);
            }
            
        }
    }
}
