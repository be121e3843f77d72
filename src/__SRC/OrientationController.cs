/*
 * Switches between a horizontal and a vertical layout object based on the screen's width-to-height
 * ratio. Start forces a first check. Each frame, Update compares the ratio with the last one seen,
 * raises OnScreenRatioChanged on any change and checks again. The layout is swapped and
 * IsVerticalOrientation written to the model only when the vertical decision flips or a check is
 * forced.
 */
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using UnityEngine;

namespace SolreTec.RocketGameMobile._SRC
{
    public class OrientationController : MonoBehaviour
    {
        [SerializeField] private GameObject _horizontalObject;
        [SerializeField] private GameObject _verticalObject;
        [SerializeField] private float _horizontalThreshold = 0.8f; // Aspect ratio < 0.8 = vertical mode
    
        private float _lastAspectRatio;
        private bool _isVertical;
    
        private void Start()
        {
            CheckOrientation(true);
        }
    
        private void Update()
        {
            // Check for screen resolution changes
            if (!Mathf.Approximately(GetCurrentAspectRatio(), _lastAspectRatio))
            {
                Model.EventManager.Invoke("OnScreenRatioChanged");
                
                CheckOrientation();
            }
        

        }
    
        private void CheckOrientation(bool force = false)
        {
            float aspectRatio = GetCurrentAspectRatio();
            // For example, 1080 by 1920 gives 0.5625, which is below 0.8, so the layout is
            // vertical; 1920 by 1080 gives about 1.78, so it is horizontal.
            bool shouldBeVertical = aspectRatio < _horizontalThreshold;

            if (force || shouldBeVertical != _isVertical)
            {
                _isVertical = shouldBeVertical;
                UpdateObjectsVisibility();
                
                Debug.LogError(_isVertical ? "--VERTICAL--" : "--HORIZONTAL--");
                Model.Set("IsVerticalOrientation", _isVertical);

                Debug.Log($"Orientation changed. Aspect ratio: {aspectRatio:F2}, Is horizontal: {_isVertical}");
            }

            // This is stored on every call, so Update fires the ratio event once per change rather
            // than every frame.
            _lastAspectRatio = aspectRatio;
        }

        
        private void UpdateObjectsVisibility()
        {
            // Either object may be unset, and an unset one is skipped.
            if (_horizontalObject != null)
            {
                _horizontalObject.SetActive(!_isVertical);
            }

            if (_verticalObject != null)
            {
                _verticalObject.SetActive(_isVertical);
            }
        }
    
        private float GetCurrentAspectRatio()
        {
            return (float)Screen.width / Screen.height;
        }

        public void ForceOrientationCheck()
        {
            // This check is not forced, so it changes nothing unless the vertical decision differs
            // from the current one.
            CheckOrientation();
        }
    
        public bool IsVerticalOrientation => _isVertical;
    }
}
