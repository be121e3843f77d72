/*
 * Switches a set of button groups to match a player's state; each group lists the states in which
 * its container is visible. If a switch would reveal a hidden group, the open animation is
 * stopped, the change waits _timeAnim seconds, and then the groups are applied and the animation
 * replayed. Otherwise the switch applies at once.
 */
using System.Collections.Generic;
using System.Linq;
using log4net;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools.Anims.AnimCore;
using RocketGame;
using RocketGame.Game;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Common.Tools.Indexing;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolreTec.RocketGameWL._SRC
{
    public class WlRocketPlayerMainButton : MonoBehaviourTool, IPlayerStateSubscriber, IIndexed
    {
        [System.Serializable]
        private class WlPlayerMainButtonData
        {
            [SerializeField] private GameObject _container;
            [SerializeField] private Button _btn;
            [SerializeField] private List<EPilotPlayerStateType> _types;

            public Button Btn => _btn;

            public void ApplyState(EPilotPlayerStateType type)
            {
                _container.gameObject.SetActive(_types.Contains(type));
            }

            /// <summary>
            /// True only when the group belongs to the state and its container is currently hidden,
            /// that is, when the switch would newly show it.
            /// </summary>
            public bool IsNeedOpenPanel(EPilotPlayerStateType type)
            {
                return _types.Contains(type) && !_container.gameObject.activeSelf;
            }
        }
        
        public int Index { get; set; }

        
        [SerializeField] private List<WlPlayerMainButtonData> _buttons;
        [SerializeField] private AxAnim _animOpen;
        [SerializeField] private float _timeAnim;

        private EPilotPlayerStateType _currentTopPanel;

        public WlRocketPlayerMainButton()
        {
            AddStart(StartThis);
        }

        /// <summary>
        /// ChangeStateTo is called directly so that SetState's equality check cannot skip the first
        /// layout.
        /// </summary>
        private void StartThis()
        {
            ChangeStateTo(EPilotPlayerStateType.Empty);
        }
        
        public void SetState(EPilotPlayerStateType panelType)
        {
            if (panelType == _currentTopPanel)
            {
                return;
            }
            
            ChangeStateTo(panelType);
        }

        private void ChangeStateTo(EPilotPlayerStateType panelType)
        {
            // A new path is created on every change and assigned to Path, replacing the one a
            // pending delayed switch was queued on.
            Path = CPath.Create();

            if (_buttons.Any((b) => b.IsNeedOpenPanel(panelType)))
            {
                Path.Action(() => { _animOpen.Stop(); })
                    .Wait(_timeAnim)
                    .Action(() =>
                    {
                        ApplyState(panelType);
                        _animOpen.Play();
                    });
            }
            else
            {
                Path.Action(() => { ApplyState(panelType); });
            }

            // Set before the delayed step runs, so a repeated SetState with the same state during
            // the wait is ignored.
            _currentTopPanel = panelType;
        }

        private void ApplyState(EPilotPlayerStateType panelType)
        {
            foreach (var b in _buttons)
            {
                b.ApplyState(panelType);
            }
        }
    }
}
