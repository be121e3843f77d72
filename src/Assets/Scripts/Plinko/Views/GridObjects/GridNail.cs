/*
 * A board pin that plays a fading hit flash and gives world points on a circle around its hit
 * image, where a ball touches it or bounces off. Hit stops the running path animation and starts a
 * new linear ease, so repeated hits restart the flash from full. Every hit point comes from
 * GetHitPos, which rotates an upward offset of _ballHitDistance about the Z axis; the helpers
 * differ only in the angle range they pick. During Awake the x2 effect and text are shown or
 * hidden to match _isX2.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Plinko.Views.GridObjects {
    public class GridNail : AGridObject {
        [SerializeField] private Image _hitImage;

        [Space]
        [SerializeField] private GameObject _x2Effect;
        [SerializeField] private GameObject _x2Text;
        [SerializeField] private bool _isX2;
        
        [SerializeField] private float _hitDuration = 0.8f;
        [SerializeField] private float _ballHitDistance = 20.6f;

        private GridNail() {
            AddAwake(UpdateX2Visuals);
        }

        public override void Hit() {
            ShowHitAnim(_hitDuration);
        }

        private void ShowHitAnim(float duration) {
            Path.StopPath();
            EasingPath.EasingLinear(Path, duration, 0f, 1f, (progress) => {
                // Cubic falloff: at progress 0.5 alpha is 0.125, so the flash is mostly gone by
                // halfway.
                var alpha = Mathf.Pow(1 - progress, 3);
                _hitImage.color = new Color(1, 1, 1, alpha);
            });
        }

        public Vector3 GetHitPos(float angle) {
            Vector3 point = new Vector3(0, _ballHitDistance, 0);
            // Angle 0 is straight above the image centre in its local space, and positive angles
            // turn counterclockwise toward the left. TransformPoint applies the image's position,
            // rotation and scale to give a world point.
            return _hitImage.transform.TransformPoint(Quaternion.AngleAxis(angle, Vector3.forward) * point);
        }

        private void UpdateX2Visuals() {
            _x2Effect.SetActive(_isX2);
            _x2Text.SetActive(_isX2);
        }

        public Vector3 GetTopHitPos() {
            return GetHitPos(0);
        }

        public Vector3 GetRandomRightHitPos() {
            // Negative angles turn clockwise, so the range -35 to 0 lands on the upper right part
            // of the circle.
            return GetHitPos(Random.Range(-35f, 0f));
        }

        public Vector3 GetRandomLeftHitPos() {
            return GetHitPos(Random.Range(0f, 35f));
        }

        public Vector3 GetRightSideBouncePos() {
            // The range -165 to -80 goes past horizontal, onto the lower right side of the circle.
            return GetHitPos(Random.Range(-165f, -80f));
        }

        public Vector3 GetLeftSideBouncePos() {
            return GetHitPos(Random.Range(80f, 165f));
        }
    }
}
