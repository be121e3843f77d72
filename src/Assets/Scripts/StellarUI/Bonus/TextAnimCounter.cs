/*
 * Animates a TMP text's scale and colour on two independent eased paths, so a scale pulse and a
 * colour flash can overlap. Starting either animation first stops the running one of the same
 * kind.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using SolreTec.Piggy.Views;
using TMPro;
using UnityEngine;

namespace SolreTec.Piggy.Views
{
    public class TextAnimCounter : MonoBehaviourPath
    {
        public bool AnimDone { get; private set; } = true;
        public Color colorAnim = Color.white;

        Transform _textTransform;
        [SerializeField] TMP_Text text;

        CPath _colorPath;
        CPath _scalePath;

        /// <summary>
        /// Caches the text transform, which the scale animations write through, so they should only
        /// be called after Start.
        /// </summary>
        void Start()
        {
            AnimDone = true;

            _textTransform = GetTextTransform();
        }

        protected void SetText(string str) => text.text = str;

        protected void SetColor(Color clr) => text.color = clr;

        protected Color GetColor() => text.color;

        protected Transform GetTextTransform() => text.transform;

        /// <summary>
        /// Bounces from 1 up to scale over timeIn, then pulses three times between scale and
        /// 1.1×scale for about wait in total (3 × 0.33), then eases from 1.1×scale back to 1 over
        /// timeOut. With scale 1.5 it pulses between 1.5 and 1.65; the final Stop step resets the
        /// scale to one.
        /// </summary>
        public void ScaleAnim(float timeIn, float timeOut, float wait, float scale)
        {
            _scalePath?.StopPath();

            _scalePath = EasingPath
                .EasingBounceEaseIn(CreateNewPath(false), timeIn, 1f, scale, f => { _textTransform.localScale = new Vector3(f, f, 1f); })
                .EasingLinear(wait * 0.33f, scale, scale * 1.1f, f => { _textTransform.localScale = new Vector3(f, f, 1f); })
                .EasingLinear(wait * 0.33f, scale * 1.1f, scale, f => { _textTransform.localScale = new Vector3(f, f, 1f); })
                .EasingLinear(wait * 0.33f, scale, scale * 1.1f, f => { _textTransform.localScale = new Vector3(f, f, 1f); })
                .EasingLinear(timeOut, scale * 1.1f, 1f, f => { _textTransform.localScale = new Vector3(f, f, 1f); })
                .Stop(() => { _textTransform.localScale = Vector3.one; });
        }

        public void ScalePingAnim(float timeIn, float timeOut, float scale)
        {
            _scalePath?.StopPath();

            _scalePath = EasingPath.EasingBounceEaseIn(CreateNewPath(false), timeIn, 1f, scale, f => { _textTransform.localScale = new Vector3(f, f, 1f); })
                .EasingLinear(timeOut, scale, 1f, f => { _textTransform.localScale = new Vector3(f, f, 1f); })
                .Stop(() => { _textTransform.localScale = Vector3.one; });
        }

        public void ColorAnim(float time)
        {
            Color start = Color.white;

            _colorPath?.StopPath();

            // The starting colour is read when the path begins, not when it is built. The text
            // fades toward colorAnim over 40% of time, holds for 20%, fades back over 40%, and
            // finally is set to white.
            _colorPath = EasingPath.EasingCubicEaseOut(CreateNewPath(false).Action(() => { start = GetColor(); }), time * 0.4f, 0f, 1f, f => { SetColor(Color.Lerp(start, colorAnim, f)); })
                .Wait(time * 0.2f)
                .EasingCircEaseIn(time * 0.4f, 1f, 0f, f => { SetColor(Color.Lerp(start, colorAnim, f)); })
            .Stop(() => { SetColor(Color.white); });
        }

        /// <summary>
        /// Stops both paths and clears the references, so later null-conditional stops do nothing.
        /// </summary>
        public void StopAllAnimations()
        {
            _colorPath?.StopPath();
            _colorPath = null;

            _scalePath?.StopPath();
            _scalePath = null;
        }
    }
}
