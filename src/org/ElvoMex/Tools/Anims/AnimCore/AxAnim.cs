/*
 * Pulses an object's scale up and back down with quadratic easing on the shared Path, optionally
 * looping, and resets the scale to 1 on Stop.
 */
using org.ElvoMex.Core;
using UnityEngine;

namespace org.ElvoMex.Tools.Anims.AnimCore
{
    public class AxAnim : MonoBehaviourPath
    {
        [SerializeField] private float _time = .3f;
        [SerializeField] private float _scale = 1.2f;
        [SerializeField] private bool _loop;

        public void Play()
        {
            Path.StopPath();
            Path.Loop = _loop;
            // Each leg takes half the time. With the defaults, that is 0.15 s easing out to 1.2,
            // then 0.15 s easing in back to 1.
            Path.EasingQuadEaseOut(_time / 2f, 1f, _scale, SetScale)
                .EasingQuadEaseIn(_time / 2f, _scale, 1f, SetScale);
        }

        public void Stop()
        {
            Path.StopPath();
            SetScale(1f);
        }

        private void SetScale(float scale)
        {
            // Z stays 1, so only the 2D scale pulses.
            transform.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
