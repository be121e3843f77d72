/*
 * Blinks a light image by animating only its alpha: three cycles of a 0.17 s sine ease-out up to
 * full, then a 0.17 s ease-in back to zero, about 1.02 s in total. Each blink replaces Path with a
 * new queue, and ResetLight sets Path to null.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Utils;
using SolreTec.Piggy.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Piggy.Views.Wheel
{
    public class PiggyWheelLightView : MonoBehaviourPath
    {
        [SerializeField] 
        private Image _lightImage;
        
        private const float HIGHLIGHT_TIME_ONE = 0.17f;
        private const int HIGHLIGHT_TIMES = 3;
        
        public void ResetLight()
        {
            Path?.StopPath();
            Path = null;
            
            UpdateHighlight(0f);
        }

        public void ShowLightBlink()
        {
            UpdateHighlight(0f);
            
            // The null check is needed because ResetLight clears Path; a fresh path is created
            // before any steps are queued.
            Path?.StopPath();
            Path = new();
            for (var i = 0; i < HIGHLIGHT_TIMES; i++)
            {
                PathUtils.EasingSineEaseIn(
                    PathUtils.EasingSineEaseOut(Path, HIGHLIGHT_TIME_ONE, 0f, 1f, UpdateHighlight),
                    HIGHLIGHT_TIME_ONE, 1f, 0f, UpdateHighlight);
            }
        }

        private void UpdateHighlight(float progress)
        {
            _lightImage.color = _lightImage.color.SetA(progress);
        }
    }
}
