/*
 * Two components size a UI element to the screen strip above the safe area's top edge. One sets a
 * LayoutElement's minimum height and the other sets a RectTransform's vertical size, each
 * computing once in Start. Both scale that gap by a multiplier and add a fixed amount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile
{
    [RequireComponent(typeof(LayoutElement))]
    public class NotchHeightSetterLayoutElement : MonoBehaviour
    {
        [SerializeField] private float _heightMultiplier = 1f;
        [SerializeField] private float _additionalHeight = 0; 

        private LayoutElement _layoutElement;
        
        private void Awake()
        {
            _layoutElement = GetComponent<LayoutElement>();
        }

        /// <summary>
        /// UpdateNotchHeight is called only from Start, so later safe-area changes are not picked
        /// up.
        /// </summary>
        void Start()
        {
            UpdateNotchHeight();
        }
        
        private void UpdateNotchHeight()
        {
            Rect safeArea = Screen.safeArea;
            // Unity's screen origin is at the bottom left, so this is the strip above the safe
            // area: a height of 2400 with a safe area at y 0 and 2310 high gives 90 px.
            float notchHeight = Screen.height - (safeArea.y + safeArea.height);
            
            // With a multiplier of 1.5 and 10 extra, 90 becomes 145.
            float heightToApply = (notchHeight * _heightMultiplier + _additionalHeight);
            
            _layoutElement.minHeight = heightToApply;

            Debug.Log($"Save Area: {Screen.safeArea} Notch height: {notchHeight}px, Final element height: {heightToApply}px");
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class NotchHeightSetterRect : MonoBehaviour
    {
        [SerializeField] private float _heightMultiplier = 1f;

        [SerializeField] private float _additionalHeight = 0;
        private RectTransform _rectTransform;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        void Start()
        {
            UpdateNotchHeight();
        }

        private void UpdateNotchHeight()
        {
            Rect safeArea = Screen.safeArea;
            float notchHeight = Screen.height - (safeArea.y + safeArea.height);

            float newHeight = (notchHeight * _heightMultiplier + _additionalHeight);
            _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);

            Debug.Log($"Notch height: {notchHeight}px, Final element height: {newHeight}px");
        }
    }
}
