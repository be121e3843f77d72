/*
 * Ping-pongs a two-row jackpot grid sideways when its widest row is wider than the parent. The
 * Jackpots count sets the grid width and a symmetric scroll range. Each frame moves a rate between
 * -1 and 1 that is mapped onto that range, with a pause at start and at each turn. When the grid
 * fits, scrolling stops and the container goes back to the origin.
 */
using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using ZalmeNo.Internal.Proto.Stellar;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile
{
    public class MobileJackpotScroller : Binder
    {
        [SerializeField]
        private float _scrollSpeed = 50f;
        
        [SerializeField]
        private float _delayOnChangeDirection = 0.5f;
        
        [SerializeField]
        private CenteredGridLayoutGroup _gridLayout;
        
        [SerializeField]
        private RectTransform _containerRect;
        
        [SerializeField]
        private RectTransform _parentRect;
        
        private int _totalItems;
        
        private bool _scrollActive;
        
        private float _direction = 1f;
        
        private Vector2 _scrollRangeOffsetX;
        
        /// <summary>
        /// Scroll phase, roughly -1..1. The expression (rate + 1) / 2 turns it into the Lerp
        /// factor, so 0 is the centre of the range.
        /// </summary>
        private float _currentPosRate;
        
        private float _delay = 0.5f;
        
        public MobileJackpotScroller() 
        {
            AddStart(StartThis);
            AddUpdate(UpdateThis);
        }
    
        private void StartThis() 
        {
            UpdateList();
            AutoBind(Constants.OnChanged("Jackpots"), UpdateList);
        }
        
        protected void UpdateThis() 
        {
            if (_delay > 0f) 
            {
                _delay -= Time.deltaTime;
                return;
            }
            
            if (!_scrollActive)
                return;
            
            // The rate may overshoot a bound before it turns. Mathf.Lerp clamps its factor to
            // 0..1, so the container just rests at the edge during the pause.
            if (_currentPosRate > 1f && _direction > 0f) 
            {
                _delay = _delayOnChangeDirection;
                _direction = -1f;
                return;
            }
            
            if (_currentPosRate < -1f && _direction < 0f) 
            {
                _delay = _delayOnChangeDirection;
                _direction = 1f;
                return;
            }
            
            _currentPosRate += _scrollSpeed * Time.deltaTime * _direction;
            
            var pos = _containerRect.localPosition;
            pos.x = Mathf.Lerp(_scrollRangeOffsetX.x, _scrollRangeOffsetX.y, (_currentPosRate + 1f) / 2f);
            _containerRect.localPosition = pos;
        }
        
        private void UpdateList() 
        {
            var jackpots = Model.Get("Jackpots", new List<PEventJackpot>());
            _totalItems = jackpots.Count;
            UpdateLayout();
        }

        private void UpdateLayout() 
        {
            // The grid has two rows, so the wider row holds half the count rounded up. With no
            // items the computed width is negative and scrolling stops.
            int maxInRow = Mathf.CeilToInt(_totalItems / 2f);
            float width = _gridLayout.cellSize.x * maxInRow + _gridLayout.spacing.x * (maxInRow - 1);
            float diff = width - _parentRect.rect.width;
            
            if (diff <= 0f) 
            {
                ResetAndStop();
                return;
            }
            
            float cellTotalW = _gridLayout.cellSize.x + _gridLayout.spacing.x;
            
            // Example: 5 items, cell 200 and spacing 20 give 3 per row and a width of 640. In a
            // 500-wide parent diff is 140, which is above 110, so freeCells is 1 and the range is
            // ±110. A diff of 100 would give ±50 instead.
            if (diff > cellTotalW / 2f)
            {
                int freeCells = maxInRow - 2;
                _scrollRangeOffsetX = new Vector2(-freeCells * cellTotalW / 2f, freeCells * cellTotalW / 2f);
            }
            else 
            {
                _scrollRangeOffsetX = new Vector2(-diff / 2f, diff / 2f);
            }
            
            StartScroll();
        }

        private void ResetAndStop() 
        {
            // Position is reset only when scrolling was running, so repeated calls leave it alone.
            if (_scrollActive) 
            {
                _scrollActive = false;
                _containerRect.localPosition = Vector2.zero;
            }
        }
        
        private void StartScroll() 
        {
            if (!_scrollActive) 
            {
                _scrollActive = true;
                _containerRect.localPosition = Vector2.zero;
            }
        }
    }
}
