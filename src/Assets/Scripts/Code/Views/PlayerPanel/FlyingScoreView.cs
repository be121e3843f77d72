/*
 * Animates a pooled "+N" score label toward a target transform. Setting Scores rewrites the label
 * text, and Bind copies the binder's Index onto the skinned text material. FlyUpAndCurve and
 * FlyStraight first stop whatever the shared Path is running, then append steps that run in order:
 * position tweens, an early "near" callback fired once at 75% progress, and a final end callback.
 * ResetAnimation only stops the Path, which lets an owner return a label that is still in flight.
 */
using org.ElvoMex.Core;
using System;
using SolreTec.Common.GameComponents.Skin;
using SolreTec.Common.Tools.Indexing;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Utils;
using SolreTec.Piggy.Utils;
using TMPro;
using UnityEngine;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    public class FlyingScoreView : AIndexedBinder
    {
        /// <summary>
        /// Height of the first, straight-up phase of FlyUpAndCurve, added to the local y.
        /// </summary>
        [SerializeField] private float _scoreFlyY = 40f;
        [SerializeField] private TMP_Text _text;
        [SerializeField] private TextMaterialSkinnedPro _materialSkinned;

        private long _scores;
        public long Scores
        {
            get => _scores;
            set
            {
                _scores = value;
                // Every value is shown with a leading "+".
                _text.text = "+" + GameUtils.FormatValue(_scores);
            }
        }

        protected override void Bind()
        {
            base.Bind();

            // Keeps the material skin on the same index as this binder.
            _materialSkinned.Index = Index;
        }

        public void FlyUpAndCurve(Transform endTransform, float flyUpTime, float flyToEndTime, Action onNearAction, Action onFlyEnd)
        {
            Path.StopPath();
            // These locals are filled inside the queued Action steps, not here, so each phase
            // starts from wherever the previous phase actually left the label.
            Vector3 startPos = Vector3.zero, controlPos = Vector3.zero, endPos = Vector3.zero;
            Vector3 startScale = transform.localScale, endScale = startScale;
            bool wasActionOnNear = false;

            EasingPath.EasingLinear(EasingPath.EasingLinear(Path.Action(() =>
            {
                startPos = transform.localPosition;
                endPos = StaticUtils.SetY(startPos, startPos.y + _scoreFlyY);
            }), flyUpTime, 0, 1f, progress => { transform.localPosition = Vector3.Lerp(startPos, endPos, progress); }).Action(() =>
            {
                startPos = transform.position;
                endPos = endTransform.position;
                // The control point sits midway in x and 0.8 above the higher endpoint, with z at
                // 0. For example, start (0,0) and end (2,1) give a control point of (1,1.8), so
                // the label arcs over before it lands.
                controlPos = new Vector3((startPos.x + endPos.x) * .5f, Mathf.Max(startPos.y, endPos.y) + .8f);

                startScale = transform.localScale;
                // The label shrinks to 60% of the scale it has when the curve starts.
                endScale = startScale * .6f;
            }),
            flyToEndTime, 0, 1f, progress =>
            {

                transform.position = MathUtils.Bezier2(startPos, controlPos, endPos, progress);
                transform.localScale = Vector3.Lerp(startScale, endScale, progress);

                // The flag makes the near callback fire once, although progress stays at or above
                // 0.75 for several frames.
                if (!wasActionOnNear && progress >= .75f)
                {
                    wasActionOnNear = true;
                    onNearAction?.Invoke();
                }
            }).Action(() => { onFlyEnd?.Invoke(); });
        }

        public void FlyStraight(Transform endTransform, float flyTime, Action onNearAction, Action onFlyEnd)
        {
            Path.StopPath();
            Vector3 startPos = transform.position, endPos = endTransform.position;
            // The straight flight shrinks further, to 40%. Positions are captured at call time
            // because this path has no earlier phase.
            Vector3 startScale = transform.localScale, endScale = startScale * .4f;
            bool wasActionOnNear = false;

            EasingPath.EasingLinear(Path, flyTime, 0, 1f, progress =>
            {
                transform.position = Vector3.Lerp(startPos, endPos, progress);
                transform.localScale = Vector3.Lerp(startScale, endScale, progress);

                if (!wasActionOnNear && progress >= .75f)
                {
                    wasActionOnNear = true;
                    onNearAction?.Invoke();
                }
            }).Action(() => { onFlyEnd?.Invoke(); });
        }

        public void ResetAnimation()
        {
            Path.StopPath();
        }
    }
}
