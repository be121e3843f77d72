/*
 * Puts incoming icon data onto a fixed set of anchor positions. Data from "OnNewIconData" is
 * queued. CheckQueue takes one item at a time, places it on a random free anchor, rents a
 * PlayerIconView from a pool and shows it. When the icon's hide callback runs, the anchor goes
 * back to the free list and the view returns to the pool. Placement needs play state, a free
 * anchor and at least CHECK_QUEUE_PAUSE_TIME since the last placement. After each placement a Path
 * step calls CheckQueue again to drain the queue. Data that arrives outside play state waits in
 * the queue.
 */
using System;
using System.Collections.Generic;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Piggy.Base;
using SolreTec.Piggy.Utils;
using UnityEngine;

namespace SolreTec.Piggy.Views.PlayerIcons
{
    public class PlayerIconsListView : APiggyStateBehaviour
    {
        [SerializeField] private RectTransform[] _iconsPositions;
        [SerializeField] private PlayerIconView _iconViewPrefab;
        
        private ObjectPool.GameObjectPool<PlayerIconView> _iconsPool;
        /// <summary>
        /// 4 is only the starting capacity; the queue grows while icons cannot be placed.
        /// </summary>
        private readonly Queue<MwIconPlaceData> _iconsDataQueue = new Queue<MwIconPlaceData>(4);
        
        private bool _isPlayState;
        
        /// <summary>
        /// Anchors move from free to occupied when an icon is placed there, and back from occupied
        /// to free in that icon's hide callback.
        /// </summary>
        private readonly List<RectTransform> _freeIconsPosition = new List<RectTransform>(8);
        private readonly List<RectTransform> _occupiedIconsPosition = new List<RectTransform>(8);
        
        [SerializeField] private float _pauseOnStart = 3f;
        /// <summary>
        /// _nextCheckTime is set 0.2 s ahead, and the retry runs after 0.25 s, so the time gate has
        /// passed when CheckQueue runs again.
        /// </summary>
        private float CHECK_QUEUE_PAUSE_TIME = 0.2f;
        
        private DateTime _nextCheckTime = DateTime.UtcNow;
        
        public PlayerIconsListView()
        {
            AddAwake(AwakeThis);
        }

        private void AwakeThis()
        {
            // The pool's views are parented under this object, and 10 are preloaded.
            _iconsPool = new ObjectPool.GameObjectPool<PlayerIconView>(_iconViewPrefab, transform);
            
            _iconsPool.PreloadAsync(10);
            
            _freeIconsPosition.AddRange(_iconsPositions);
        }
        
        protected override void BindOnStart()
        {
            base.BindOnStart();

            var gameState = Model.Get<MwGameState>("State", null);
            // Reads the current state at start, so a game already in play can show icons. A
            // missing state counts as not playing.
            _isPlayState = gameState != null && gameState.Status == ZalmeNo.Internal.Proto.Stellar.PEventGameState.Play;
            
            AutoBind<MwIconPlaceData>("OnNewIconData", AddIconDataToQueue);
        }
        
        private void AddIconDataToQueue(MwIconPlaceData iconData)
        {
            _iconsDataQueue.Enqueue(iconData);
            
            CheckQueue();
        }
        
        private void CheckQueue()
        {
            if (!_isPlayState)
            {
                return;
            }
            
            if (_iconsDataQueue.Count == 0)
            {
                return;
            }
            
            if (_freeIconsPosition.Count == 0)
            {
                return;
            }
            
            if (_nextCheckTime.Subtract(DateTime.UtcNow).TotalSeconds > 0)
            {
                return;
            }

            var nextIconPos = CollectionUtils.RandomElement(_freeIconsPosition, true);
            _occupiedIconsPosition.Add(nextIconPos);

            var nextIconData = _iconsDataQueue.Dequeue();
            var nextIcon = _iconsPool.Rent();
            
            // SetParent keeps the world position, and the next line then centers the icon on the
            // anchor.
            nextIcon.transform.SetParent(nextIconPos, true);
            nextIcon.transform.localPosition = Vector3.zero;
            
            // SetData must come before ShowIcon, because ShowIcon reads the stored data for the
            // plate and the hold time.
            nextIcon.SetData(nextIconData);
            nextIcon.ResetGraphic();
            
            nextIcon.ShowIcon(() =>
            {
                // The anchor is added back to the free list only if it was still occupied, so one
                // callback cannot add it twice.
                if (_occupiedIconsPosition.Remove(nextIconPos))
                {
                    _freeIconsPosition.Add(nextIconPos);
                }
                _iconsPool.Return(nextIcon);
            });

            _nextCheckTime = DateTime.UtcNow.Add(TimeSpan.FromSeconds(CHECK_QUEUE_PAUSE_TIME));
            
            // Cancels any pending retry, so only one delayed CheckQueue is scheduled at a time.
            Path.StopPath();
            Path.Wait(CHECK_QUEUE_PAUSE_TIME + 0.05f)
                .Action(CheckQueue);
        }
        
        protected override void SetPlayState()
        {
            _isPlayState = true;
            // Icons wait _pauseOnStart seconds after play begins. The CheckQueue call here finds
            // the gate closed, and the queue waits for the next incoming data.
            _nextCheckTime = DateTime.UtcNow.Add(TimeSpan.FromSeconds(_pauseOnStart));
            CheckQueue();
        }
        
        protected override void SetWinState()
        {
            _isPlayState = false;
        }
    }
}
