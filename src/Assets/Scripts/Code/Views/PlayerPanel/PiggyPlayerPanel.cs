/*
 * Passes the player's status to every state subscriber found among its children, including
 * inactive ones, at awake. A change event on the Status field is read and forwarded. While the
 * JackpotShow field is true, subscribers see Jp and incoming statuses are only cached. When it
 * turns false, the cached status is restored, with Win shown as WinInfo.
 */
using org.ElvoMex.Core;
using System.Collections.Generic;
using System.Linq;
using SolreTec.Common.Tools.Indexing;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    public class PiggyPlayerPanel : AIndexedBinder
    {
        private Base.EPiggyPlayerStateType _piggyStatus;
            
        private Base.EPiggyPlayerStateType _cacheStatus;

        private bool _isCachingStatus;

        private List<Base.IPiggyPlayerStateSubscriber> _playerStateSubscribers;
        
        public PiggyPlayerPanel()
        {
            AddAwake(new System.Action[]
            {
                AwakeThis,
            });
        }

        private void AwakeThis()
        {
            // The subscriber list is fixed at awake, so children added later receive no states.
            _playerStateSubscribers = GetComponentsInChildren<Base.IPiggyPlayerStateSubscriber>(true).ToList();
            
            // Pushes the current status at awake, before any change event arrives.
            OnPlayerStatusChanged();
        }

        protected override void Bind()
        {
            Model.EventManager.Bind(Constants.OnChanged(CommonUtils.Field(Index, "Status")), OnPlayerStatusChanged);
            Model.EventManager.Bind<bool>(Constants.OnChanged(CommonUtils.Field(Index, "JackpotShow")), OnJackpotShowChanged);
        }

        protected override void Unbind()
        {
            Model.EventManager.UnBind(Constants.OnChanged(CommonUtils.Field(Index, "Status")), OnPlayerStatusChanged);
            Model.EventManager.UnBind<bool>(Constants.OnChanged(CommonUtils.Field(Index, "JackpotShow")), OnJackpotShowChanged);
        }

        protected void SetState(Base.EPiggyPlayerStateType playerState, bool hard = false)
        {
            // Unless hard is set, a status equal to the current one is not re-sent. _piggyStatus
            // starts at the enum's default value, so a first status equal to that default reaches
            // no subscriber.
            if (_piggyStatus == playerState && !hard)
                return;
            
            _piggyStatus = playerState;

            int count = _playerStateSubscribers.Count;
            for (int i = 0; i < count; i++)
            {
                _playerStateSubscribers[i].SetState(_piggyStatus);
            }
        }
        
        private void OnPlayerStatusChanged()
        {
            Base.EPiggyPlayerStateType status = Model.Get<Base.EPiggyPlayerStateType>(CommonUtils.Field(Index, "Status"));
            
            if (_isCachingStatus)
            {
                // During a jackpot, only the latest status is remembered.
                _cacheStatus = status;
                return;
            }
            
            SetState(status);
        }

        private void OnJackpotShowChanged(bool show)
        {
            _isCachingStatus = show;

            if (show)
            {
                // The status on screen is cached, so it is restored if nothing changes during the
                // jackpot.
                _cacheStatus = _piggyStatus;
                SetState(Base.EPiggyPlayerStateType.Jp);
            }
            else
            {
                // A win that arrived during or before the jackpot is shown as WinInfo afterwards.
                if (_cacheStatus == Base.EPiggyPlayerStateType.Win)
                {
                    SetState(Base.EPiggyPlayerStateType.WinInfo);
                }
                else
                {
                    SetState(_cacheStatus);
                }
            }
        }
    }
}
