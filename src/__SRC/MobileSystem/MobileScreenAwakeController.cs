/*
 * Keeps the device screen from sleeping while the app runs, then hands the timeout back to the
 * system setting when the app quits.
 */
using UnityEngine;

namespace SolreTec.RocketGameMobile.MobileSystem
{
    public class MobileScreenAwakeController : MonoBehaviour
    {
        private void Start()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        private void OnApplicationQuit()
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
