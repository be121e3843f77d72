/*
 * Shows or hides a settings panel in response to model click events whose names are built from
 * configured button names, and toggles two audio mute flags from its own sound and music buttons.
 * Start subscribes and OnDestroy unsubscribes using the same names, and an empty name skips both.
 * Each toggle flips a global flag and saves the new value under the same key.
 */
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools.Internal;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Piggy.Views.Windows
{
    public class WebSettingsWindow : MonoBehaviour
    {
        [SerializeField] 
        private GameObject _content;
        [SerializeField] 
        private string _openButtonModelName;
        [SerializeField] 
        private string _closeButtonModelName;
        
        [Space]
        [SerializeField] 
        private Button _soundBtn;
        [SerializeField] 
        private Button _musicBtn;

        private void Start()
        {
            if (!string.IsNullOrEmpty(_openButtonModelName))
            {
                // The event name is "On" + name + "Click"; for example, the name "Settings"
                // listens for "OnSettingsClick".
                Model.EventManager.Bind("On" + _openButtonModelName + "Click", OnClickOpen);
            }

            if (!string.IsNullOrEmpty(_closeButtonModelName))
            {
                Model.EventManager.Bind("On" + _closeButtonModelName + "Click", OnClickClose);
            }
            
            _musicBtn.onClick.AddListener(OnClickMusic);
            _soundBtn.onClick.AddListener(OnClickSound);

        }

        private void OnDestroy()
        {
            // Uses the same name checks as Start, so only the handlers that were bound are
            // removed.
            if(!string.IsNullOrEmpty(_openButtonModelName))
            {
                Model.EventManager.UnBind("On" + _openButtonModelName + "Click", OnClickOpen);
            }

            if(!string.IsNullOrEmpty(_closeButtonModelName))
            {
                Model.EventManager.UnBind("On" + _closeButtonModelName + "Click", OnClickClose);
            }

            // Removes the same listeners added in Start.
            _musicBtn.onClick.RemoveListener(OnClickMusic);
            _soundBtn.onClick.RemoveListener(OnClickSound);
        }
        
        private void OnClickOpen()
        {
            _content.SetActive(true);
        }
        
        private void OnClickClose()
        {
            _content.SetActive(false);
        }
        
        
        #region Change settings config
        /// <summary>
        /// The sound button flips MuteAllSound, and the music button flips MuteBgSound.
        /// </summary>
        private void OnClickSound()
        {
            ChangeToggle("MuteAllSound");
        }
        
        private void OnClickMusic()
        {
            ChangeToggle("MuteBgSound");
        }

        private void ChangeToggle(string key)
        {
            // Reads the current flag, inverts it, stores it in GlobalModel, then saves it with
            // DataSaver under the same key.
            var value = !GlobalModel.GetBool(key);
            GlobalModel.Set(key, value);
            DataSaver.Save(value, key);
        }

        #endregion
    }
}
