/*
 * On Awake, instantiates one prefab under this transform chosen by platform: WebGL first, then
 * mobile, otherwise desktop. If no prefab is set for the platform, nothing is spawned.
 */
using UnityEngine;

namespace SolreTec.Piggy.Views
{
    public class PlatformUIObjectSpawner : MonoBehaviour
    {
        [SerializeField] private RectTransform _desktopObject;
        [Space]
        [SerializeField] bool _resetPosition = true;
        [SerializeField] private RectTransform _mobileObject;
        [SerializeField] private RectTransform _webObject;

        void Awake()
        {
            // Because WebGL is checked before isMobilePlatform, browser builds always get the web
            // object.
            RectTransform objectToSpawn = Application.platform == RuntimePlatform.WebGLPlayer ? _webObject
                : Application.isMobilePlatform ? _mobileObject : _desktopObject;

            if (!objectToSpawn)
                return;

            var spawned = Instantiate(objectToSpawn, transform);

            // When enabled, the spawned copy's anchored position is zeroed.
            if (_resetPosition)
                spawned.anchoredPosition = Vector2.zero;
        }
    }
}
