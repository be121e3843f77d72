/*
 * Connects one game tile's play button to the lobby state machine. A click sends OnClickPlayGame
 * with the tile's configured scene name. The button's interactable state follows the
 * GamePlayBtnEnable model flag: it is read once shortly after creation and again on each
 * OnGamePlayBtnEnableChanged notification. The click listener is removed on destroy.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile.Lobby
{
    public class MobileLobbyGameItem : Binder
    {
        [SerializeField] private Button _playBtn;
        /// <summary>
        /// Scene name handed to the ready state's OnClickPlayGame, which logs it and changes to
        /// that scene.
        /// </summary>
        [SerializeField] private string _sceneName;

        public MobileLobbyGameItem()
        {
            AddStart(StartThis);
            AddDestroy(OnDestroyThis);
            
            // One-off call that sets the button state before any change notification arrives.
            AddOne(OnGamePlayBtnEnableChanged, 0.1f);
        }
        
        private void StartThis()
        {
            AutoBind("OnGamePlayBtnEnableChanged", OnGamePlayBtnEnableChanged);
            
            _playBtn.onClick.AddListener(OnClickGame);
        }

        private void OnDestroyThis()
        {
            _playBtn.onClick.RemoveListener(OnClickGame);
        }
        
        private void OnClickGame()
        {
            Settings.Fsm.Invoke("OnClickPlayGame", _sceneName);
        }
        
        private void OnGamePlayBtnEnableChanged()
        {
            _playBtn.interactable = Model.GetBool("GamePlayBtnEnable");
        }
    }
}
