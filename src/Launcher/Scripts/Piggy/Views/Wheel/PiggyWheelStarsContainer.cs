/*
 * Arranges the per-player star views into a row of container slots, showing a star only when its
 * player is in the game and that player's panel-visual flag is on. Init numbers the stars from 1
 * and subscribes to each player's panel-visual-changed event. Each event only sets a dirty flag,
 * and LateUpdate rebuilds the layout at most once per frame, however many events arrived. Visible
 * stars fill the containers in player order with no gaps, so a hidden player moves every later
 * player one slot to the left.
 */
using org.ElvoMex.Core;
using UnityEngine;

namespace SolreTec.Piggy.Views.Wheel
{
    public class PiggyWheelStarsContainer : MonoBehaviourTool
    {
        [SerializeField] private PiggyWheelStarView[] _stars;
        [SerializeField] private RectTransform[] _starContainers;

        public PiggyWheelStarsContainer()
        {
            AddDestroy(DestroyThis);
        }

        /// <summary>
        /// Indices start at 1, so star i matches player i + 1, the same numbering that builds the
        /// event and field names below.
        /// </summary>
        public void Init()
        {
            for (var i = 0; i < _stars.Length; i++)
            {
                var playerNumber = i + 1;
                _stars[i].Index = playerNumber;
            }

            Bind();
        }

        private void Bind()
        {
            // Subscribes players 1 to N, where N is the number of containers rather than the
            // number of stars.
            for (var i = 0; i < _starContainers.Length; i++)
            {
                Model.EventManager.Bind<bool>(CommonUtils.Event(i + 1, "PlayerPanelVisualChanged"), OnPlayerPanelVisualChanged);
            }

            // Forces one layout pass on the next LateUpdate, even if no event ever arrives.
            _needChangeParents = true;
        }

        private void Unbind()
        {
            for (var i = 0; i < _starContainers.Length; i++)
            {
                Model.EventManager.UnBind<bool>(CommonUtils.Event(i + 1, "PlayerPanelVisualChanged"), OnPlayerPanelVisualChanged);
            }
        }

        private bool _needChangeParents;

        private void OnPlayerPanelVisualChanged(bool isTurnedOn)
        {
            _needChangeParents = true;
        }

        private void LateUpdate()
        {
            if (!_needChangeParents) return;
            _needChangeParents = false;
            TryChangeParents();
        }

        private void TryChangeParents()
        {
            // enabledPlayers counts visible stars and indexes the next free container. For
            // example, with 4 stars, PlayersCount 3 and player 2's visual off, star 1 goes to
            // container 0, stars 2 and 4 are hidden, and star 3 goes to container 1.
            var totalPlayersCount = Model.GetInt("PlayersCount", 0);
            var enabledPlayers = 0;
            for (var i = 0; i < _stars.Length; i++)
            {
                var star = _stars[i];
                if (i >= totalPlayersCount)
                {
                    star.gameObject.SetActive(false);
                    continue;
                }
                if (!Model.GetBool(CommonUtils.Field(i + 1, "PlayerPanelVisual"), false))
                {
                    star.gameObject.SetActive(false);
                    continue;
                }
                var targetParent = _starContainers[enabledPlayers];
                // Reparents only when the parent changes, and resets the local position so the
                // star sits at the container's origin.
                if (star.transform.parent != targetParent)
                {
                    star.transform.SetParent(targetParent);
                    star.transform.localPosition = Vector3.zero;
                }
                star.gameObject.SetActive(true);
                enabledPlayers++;
            }
        }

        public void TurnAllStarsOff()
        {
            foreach (var star in _stars)
            {
                star.TurnActiveOff();
            }
        }
        
        /// <summary>
        /// Registered in the constructor through AddDestroy, so the subscriptions made in Bind are
        /// removed when this object is destroyed.
        /// </summary>
        private void DestroyThis()
        {
            Unbind();
        }
    }
}
