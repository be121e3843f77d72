/*
 * Main-game state shown while play is blocked. Entering mutes sound, marks the device unavailable
 * and opens the block window, and leaving undoes those three steps. While the state is active, a
 * loop rechecks the block message. It moves the machine to Ready once the game is taking bets and
 * the reload state name is not this one.
 */
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;
using org.ElvoMex.Core;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using RocketGame.FsmMain;

namespace SolreTec.RocketGameMobile
{
    public class SRocketGameBlockedWeb : SolreTec.Common.SingleGames.AMainState
    {
        public override string StateName => "GameBlocked";
        
        public SRocketGameBlockedWeb() 
        {
            AddEnter(EnterThis);
            AddExit(ExitThis);
            AddLoop(CheckFlags, 1f);
        }

        private void EnterThis()
        {
            // Muting goes through the OnMuteSound event, so ExitThis can lift it with the same
            // event.
            Model.EventManager.Invoke("OnMuteSound", true);
            Model.Set("DeviceAvailable", false);
            Model.Set("GameBlockedWindow", true);
            SetText();
        }
        
        /// <summary>
        /// Message priority is disabled mobile client, then blocked device, then maintenance, each
        /// using its own configured text. With no flag set, a translated default is used.
        /// </summary>
        private void SetText()
        {
            //upd text
            if (GlobalModel.GetBool("MobileClientDisable"))
                GlobalModel.Set("GameBlockedMessage" , GlobalModel.GetString("MobileClientDisableMessage"));
            else if (GlobalModel.GetBool("BlockDevice"))
                GlobalModel.Set("GameBlockedMessage" , GlobalModel.GetString("BlockDeviceMessage"));
            else if (GlobalModel.GetBool("Maintenance"))
                GlobalModel.Set("GameBlockedMessage" , GlobalModel.GetString("MaintenanceMessage"));
            else
                GlobalModel.Set("GameBlockedMessage" , Text.Get("app.rocket_mobile.block_home_play"));
        }

        private void CheckFlags()
        {
            SetText();

            if (CommonUtils.GetReloadStateName() != StateName && Model.Get<MwGameState>("State", null).Status == PEventGameState.Bet)
                Parent.Change("Ready", false);
        }

        private void ExitThis()
        {
            Model.EventManager.Invoke("OnMuteSound", false);
            Model.Set("GameBlockedWindow", false);
            Model.Set("DeviceAvailable", true);
        }
    }
}
