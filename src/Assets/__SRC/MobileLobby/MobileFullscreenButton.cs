/*
 * Turns a serialized Button into a fullscreen toggle: Start subscribes OnClick, OnDestroy
 * unsubscribes it, and each click calls WebUtils.ChangeFullscreenMode.
 */
using UnityEngine;
using UnityEngine.UI;
using org.ElvoMex.Tools;

namespace SolreTec.RocketGameMobile._SRC.MobileLobby
{
    public class MobileFullscreenButton : MonoBehaviour
    {
        [SerializeField] private Button _btn;

        private void Start()
        {
            _btn.onClick.AddListener(OnClick);   
        }
        
        private void OnDestroy()
        {
            _btn.onClick.RemoveListener(OnClick);
        }
        
        private void OnClick()
        {
            WebUtils.ChangeFullscreenMode();
        }
    }
}
