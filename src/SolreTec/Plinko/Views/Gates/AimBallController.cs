/*
 * Swings the aim ball left and right between the first and last start nails while the game is not
 * paused. On drop, it picks the start nail nearest to the ball horizontally.
 */
using System.Linq;
using org.ElvoMex.Core;
using SolreTec.Plinko.Views.GridObjects;
using UnityEngine;

namespace SolreTec.Plinko.Views.Gates
{
    public class AimBallController : MonoBehaviourTool
    {
        [SerializeField] private Transform _ball;
        [SerializeField] private GridNail[] _startNails;
        [SerializeField] private float _speed = 1.5f;

        private float _phase;

        public Transform Ball => _ball;

        public AimBallController()
        {
            AddUpdate(Aim);
        }

        private void Aim(float deltaTime)
        {
            if (Model.GetBool("IsGamePaused"))
            {
                return;
            }

            // The phase advances by _speed radians per second and freezes during a pause; at a
            // speed of 1.5, one full swing takes 2π/1.5, about 4.2 seconds.
            _phase += deltaTime * _speed;
            var left = _startNails[0].transform.position.x;
            var right = _startNails[^1].transform.position.x;
            // The sine is remapped to 0..1, so phase 0 puts the ball midway; the z coordinate is
            // forced to 0.
            _ball.position = new Vector3(Mathf.Lerp(left, right, (Mathf.Sin(_phase) + 1f) / 2f), _ball.position.y, 0);
        }

        public GridNail DropBall()
        {
            // OrderBy keeps array order on ties, so the earlier nail wins.
            return _startNails.OrderBy(nail => Mathf.Abs(nail.transform.position.x - _ball.position.x)).First();
        }
    }
}
