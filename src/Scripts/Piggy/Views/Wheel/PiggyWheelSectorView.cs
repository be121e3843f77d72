/*
 * Drives a wheel sector's two overlay images through their alpha. The shadow fades between 0 and
 * 0.4 over 0.15 s, and the highlight blinks three times between 0 and 0.75, taking 0.17 s each
 * way. Every public call stops the shared Path before queuing, so a new request cuts off a running
 * fade or blink instead of waiting behind it. Showing the shadow first zeroes the highlight, and
 * highlighting first zeroes the shadow.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Utils;
using SolreTec.Piggy.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Piggy.Views.Wheel
{
    public class PiggyWheelSectorView : MonoBehaviourPath
    {
        [SerializeField] 
        private Image _highlightImage;
        [SerializeField] 
        private Image _shadowImage;
        
        private const float HIGHLIGHT_TIME_ONE = 0.17f;
        private const int HIGHLIGHT_TIMES = 3;
        private const float SHOW_SHADOW_TIME = 0.15f;
        private const float SHADOW_ALPHA = 0.4f;

        public void ResetGraphics()
        {
            // Stops any running animation before zeroing, so no queued step can raise the alpha
            // again afterwards.
            Path.StopPath();
            UpdateHighlight(0f);
            UpdateShadow(0f);
        }
        
        public void ShowShadow()
        {
            UpdateHighlight(0f);
            
            Path.StopPath();
            EasingPath.EasingLinear(Path, SHOW_SHADOW_TIME, 0f, SHADOW_ALPHA, UpdateShadow);
        }
        
        public void HideShadow()
        {
            Path.StopPath();
            // The fade starts from SHADOW_ALPHA, not from the current alpha, so it always begins
            // at 0.4.
            EasingPath.EasingLinear(Path, SHOW_SHADOW_TIME, SHADOW_ALPHA, 0f, UpdateShadow);
        }
        
        public void HighlightSector()
        {
            UpdateHighlight(0f);
            UpdateShadow(0f);
            
            Path.StopPath();
            // Each iteration appends one up-and-down blink; three blinks take about 1.02 s.
            for (var i = 0; i < HIGHLIGHT_TIMES; i++)
            {
                PathUtils.EasingSineEaseIn(
                    PathUtils.EasingSineEaseOut(Path, HIGHLIGHT_TIME_ONE, 0f, 0.75f, UpdateHighlight),
                    HIGHLIGHT_TIME_ONE, 0.75f, 0f, UpdateHighlight);
            }
        }
        
        private void UpdateHighlight(float progress)
        {
            _highlightImage.color = _highlightImage.color.SetA(progress);
        }
        
        private void UpdateShadow(float progress)
        {
            _shadowImage.color = _shadowImage.color.SetA(progress);
        }
    }
}
