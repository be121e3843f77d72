/*
 * A score label that shows "+" with the formatted amount. It can fly in a straight line to a
 * target transform, shrinking on the way, and calls back once when it nears the target and again
 * when it arrives.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using System;
using TMPro;
using UnityEngine;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    public class FlyingScoreCommonView : Binder
    {

        [SerializeField]
        private TMP_Text _text;
        private long _scores;
        public long Scores
        {
            get => _scores;
            set
            {
                _scores = value;
                _text.text = "+" + GameUtils.FormatValue(_scores);
            }
        }

        public void FlyStraight(Transform endTransform, float flyTime, Action onNearAction, Action onFlyEnd)
        {
            Path.StopPath();
            Vector3 startPos = transform.position;
            // The target position is read once here, so moving endTransform during the flight does
            // not change the path.
            Vector3 endPos = endTransform.position;

            Vector3 startScale = transform.localScale;
            // Ends at 40% of its starting scale; a scale of 1 becomes 0.4.
            Vector3 endScale = startScale * 0.4f;

            bool wasActionOnNear = false;
            EasingPath.EasingLinear(Path, flyTime, 0, 1, progress =>
            {
                transform.position = Vector3.Lerp(startPos, endPos, progress);
                transform.localScale = Vector3.Lerp(startScale, endScale, progress);
                // Fires once, when progress first reaches 0.75; the flag keeps it from repeating
                // on later updates.
                if (!wasActionOnNear && progress >= 0.75f)
                {
                    wasActionOnNear = true;
                    onNearAction?.Invoke();
                }
            }).Action(()=>
            {
                onFlyEnd?.Invoke();
            });
        }
    }
}
