/*
 * Keeps a UIParticle's scale proportional to a RectTransform's width. The width is read every
 * frame, and the scale is recomputed only when it changes.
 */
using Coffee.UIExtensions;
using UnityEngine;

namespace SolreTec.Piggy.Tools
{
    public class ParticlesScaleUpdater : MonoBehaviour
    {
        [SerializeField] private RectTransform _targetTransform;
        [SerializeField] private float _startWidth;

        [Space]
        [SerializeField] private UIParticle _targetParticles;
        [SerializeField] private float _startParticlesScale;

        private float _lastWidth;
        
        void Update()
        {
            var width = _targetTransform.rect.width;

            if (_lastWidth == width)
                return;

            _lastWidth = width;
            // For example, a start width of 400 and a start scale of 2 give a scale of 600 / 400 *
            // 2 = 3 at a width of 600.
            _targetParticles.scale = _lastWidth / _startWidth * _startParticlesScale;
        }
    }
}
