/*
 * Switches between showing the pin and a cover object each time the button is pressed, starting
 * with the pin shown. The ShowPin setter keeps the two objects in opposite active states.
 */
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile.Lobby
{
    public class MobilePinCodeHideBtn : MonoBehaviour
    {
        [SerializeField] private Button _playBtn;
        [SerializeField] private GameObject _pinGo;
        [SerializeField] private GameObject _hideGo;
        private bool _showPin;

        public bool ShowPin
        {
            get => _showPin;
            set
            {
                // Exactly one of the two objects is active after every assignment.
                _pinGo.SetActive(value);
                _hideGo.SetActive(!value);

                _showPin = value;
            }
        }

        private void Start()
        {
            _playBtn.onClick.AddListener(OnClickBtn);
            // Goes through the setter so both objects are set, not just the field.
            ShowPin = true;
        }
        
        private void OnDestroy()
        {
            _playBtn.onClick.RemoveListener(OnClickBtn);
        }

        private void OnClickBtn()
        {
            ShowPin = !ShowPin;
        }
    }
}
