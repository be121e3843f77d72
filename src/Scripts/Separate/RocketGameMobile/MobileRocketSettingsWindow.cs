/*
 * Settings popup with sound and music toggles. It opens from an optional button or from a model
 * event whose name is built from _openButtonModelName, and closes from its own button. The mute
 * buttons flip the global audio flags. Each listener added in Start is removed in OnDestroy, so
 * the two lists must stay in step.
 */
using org.ElvoMex.Tools.Internal;
using UnityEngine;
using UnityEngine.UI;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;


namespace SolreTec.RocketGameMobile
{
    public class MobileRocketSettingsWindow : MonoBehaviour
    {
        [SerializeField] private GameObject _content;
        [SerializeField] private Button _openBtn;
        /// <summary>
        /// When set, the window also opens on the model event "On" + this value + "Click". Leaving
        /// it empty turns that route off.
        /// </summary>
        [SerializeField] private string _openButtonModelName;
        
        [Space]
        [SerializeField] private Button _closeBtn;
        [SerializeField] private Button _soundBtn;
        [SerializeField] private Button _musicBtn;
        
        private void Start()
        {
            // The open button is optional, but the close, sound and music buttons are used without
            // a check and must be assigned.
            if (_openBtn)
                _openBtn.onClick.AddListener(OnClickOpen);

            if (!string.IsNullOrEmpty(_openButtonModelName))
                Model.EventManager.Bind("On" + _openButtonModelName + "Click", OnClickOpen);

            _musicBtn.onClick.AddListener(OnClickMusic);
            _soundBtn.onClick.AddListener(OnClickSound);
            _closeBtn.onClick.AddListener(OnClickClose);
        }

        private void OnDestroy()
        {
            if (_openBtn)
                _openBtn.onClick.RemoveListener(OnClickOpen);

            // The event name must be built exactly as in Start, or the unbind would miss the
            // handler.
            if (!string.IsNullOrEmpty(_openButtonModelName))
                Model.EventManager.UnBind("On" + _openButtonModelName + "Click", OnClickOpen);
            
            _musicBtn.onClick.RemoveListener(OnClickMusic);
            _soundBtn.onClick.RemoveListener(OnClickSound);
            _closeBtn.onClick.RemoveListener(OnClickClose);
        }
        
        private void OnClickOpen()
        {
            _content.SetActive(true);
        }
        
        private void OnClickClose()
        {
            _content.SetActive(false);
        }

        private void OnClickSound()
        {
            GlobalModelFields.Audio.MuteAllSound = !GlobalModelFields.Audio.MuteAllSound;
        }

        private void OnClickMusic()
        {
            GlobalModelFields.Audio.MuteBgSound = !GlobalModelFields.Audio.MuteBgSound;
        }

        private void ChangeToggle(string key)
        {
            var val = !GlobalModel.GetBool(key);
            GlobalModel.Set(key, val);
            DataSaver.Save(val, key, false);
        }
    }
}
