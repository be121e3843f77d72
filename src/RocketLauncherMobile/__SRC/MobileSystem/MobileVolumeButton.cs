/*
 * Mute toggle for background sound. Start loads the saved MuteBgSound value into the global audio
 * settings, and each click of the required Button flips that flag. This component writes nothing
 * back to DataSaver itself.
 */
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile
{
    [RequireComponent(typeof(Button))]
    public class MobileVolumeButton : MonoBehaviour
    {
        private Button _button;

        private void Start()
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnVolumeButtonClicked);
            
            GlobalModelFields.Audio.MuteBgSound = DataSaver.Load<bool>("MuteBgSound");
        }

        private void OnVolumeButtonClicked()
        {
            GlobalModelFields.Audio.MuteBgSound = !GlobalModelFields.Audio.MuteBgSound;
        }

        private void OnDestroy()
        {
            _button.onClick.RemoveListener(OnVolumeButtonClicked);
        }
    }
}
