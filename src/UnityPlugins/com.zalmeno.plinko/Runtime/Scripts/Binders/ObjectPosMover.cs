/*
 * Moves this object's local position linearly between two set points whenever the configured bool
 * event fires: true goes from start to finish, false from finish to start. Each event stops the
 * running move and starts again from the end point, not from where the object currently is.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace SolreTec.Plinko {

    public class ObjectPosMover : Binder {
        [SerializeField] private string _eventName;
        [SerializeField] private Vector3 _startPosition;
        [SerializeField] private Vector3 _finishPosition;
        [SerializeField] private float _animationDuration;

        protected override void BindOnStart() {
            AutoBind<bool>(_eventName, MoveObject);
        }

        private void MoveObject(bool value) {
            Vector3 startPos = value ? _startPosition : _finishPosition;
            Vector3 finishPos = value ? _finishPosition : _startPosition;
            Path.StopPath();
            EasingPath.EasingLinear(Path, _animationDuration, 0f, 1f, (progress) => {
                transform.localPosition = Vector3.Lerp(startPos, finishPos, progress);
            });
        }
    }
}
