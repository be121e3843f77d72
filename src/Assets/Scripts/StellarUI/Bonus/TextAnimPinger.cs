/*
 * Plays a scale ping on a TMP text, a bounce ease-in from 1 to the given scale and then a linear
 * return to 1. It runs on the component's single Path, which is stopped first so that each call
 * restarts the ping.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using TMPro;
using UnityEngine;

namespace SolreTec.Piggy.Views
{
    public class TextAnimPinger : MonoBehaviourPath
    {
        [SerializeField] TMP_Text text;
        Transform _textTransform;

        void Awake()
        {
            _textTransform = text.transform;
        }

        public void ScalePingAnim(float timeIn, float timeOut, float scale)
        {
            Path.StopPath();

            EasingPath.EasingBounceEaseIn(Path, timeIn, 1f, scale, f => { _textTransform.localScale = new Vector3(f, f, 1f); })
                .EasingLinear(timeOut, scale, 1f, f => { _textTransform.localScale = new Vector3(f, f, 1f); });
        }
    }
}
