/*
 * Flashes a sector border: it restarts the particles, fades the border's CanvasGroup alpha in over
 * 0.2 s, holds for 1 s, then fades out over 0.2 s, all on the Path queue. ResetGraphics stops the
 * queue and the particles and hides the border at once.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace SolreTec.Piggy.Views.Wheel
{
    public class PiggyWheelActiveSectorBorder : MonoBehaviourPath
    {
        [SerializeField] 
        private CanvasGroup _borderCanvas;
        [SerializeField] 
        private Coffee.UIExtensions.UIParticle _particles;

        private const float SHOW_HIDE_TIME = 0.2f;
        private const float SHOWING_TIME = 1f;
        
        public void ResetGraphics()
        {
            Path.StopPath();
            _particles.Stop();
            _borderCanvas.alpha = 0f;
        }

        public void ShowHighlight()
        {
            // Alpha is reset before the queue stops, so an interrupted fade cannot leave a partly
            // visible border at the start.
            _borderCanvas.alpha = 0f;
            
            Path.StopPath();
            _particles.Clear();
            _particles.Play();
            
            // The inner call queues the fade-in and the wait and returns the path; the outer call
            // appends the fade-out, for about 1.4 s in total.
            EasingPath.EasingLinear(
                EasingPath.EasingLinear(
                        Path, SHOW_HIDE_TIME, 0f,1f, progress =>
                        {
                            _borderCanvas.alpha = progress;
                        })
                    .Wait(SHOWING_TIME),
                SHOW_HIDE_TIME, 1f, 0f, progress =>
                {
                    _borderCanvas.alpha = progress;
                });
        }
    }
}
