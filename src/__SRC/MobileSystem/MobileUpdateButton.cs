/*
 * Opens a fixed external address when the required Button is clicked. The Button is fetched in
 * Awake, so it is ready when Start adds the listener; OnDestroy removes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile._SRC.MobileSystem
{
    [RequireComponent(typeof(Button))]
    public class MobileUpdateButton : MonoBehaviour
    {
        private Button _btn;


        private void Awake()
        {
            _btn = GetComponent<Button>();
        }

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
            Application.OpenURL("https://app-update.example/");
        }
    }
}
