/*
 * Shows exactly one of three jackpot placeholders, chosen by how many jackpots the model holds. It
 * refreshes once at start and again whenever the Jackpots field changes.
 */
using System;
using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using ZalmeNo.Internal.Proto.Stellar;
using UnityEngine;

namespace SolreTec.RocketGameMobile
{
    public class MobileJackpotEmptySpace : Binder
    {
        [SerializeField] private GameObject _emptySpace; 
        [SerializeField] private GameObject _jpBar;
        [SerializeField] private GameObject _jpSmallBar;
        
        public MobileJackpotEmptySpace() 
        {
            AddStart(StartThis);
        }
    
        private void StartThis() 
        {
            UpdateList();
            AutoBind(Constants.OnChanged("Jackpots"), UpdateList);
        }
    
        /// <summary>
        /// More than two jackpots shows the full bar, one or two shows the small bar, and none
        /// shows the empty space. For example, 2 turns on only the small bar. A missing field
        /// counts as an empty list.
        /// </summary>
        private void UpdateList() 
        {
            var jackpots = Model.Get("Jackpots", new List<PEventJackpot>());
            _jpBar.SetActive(jackpots.Count > 2);
            _jpSmallBar.SetActive(jackpots.Count > 0 && jackpots.Count <= 2);
            _emptySpace.SetActive(jackpots.Count == 0);
        }
        
        private void SetTest(bool isHaveJp)
        {
            _jpBar.SetActive(isHaveJp);
            _emptySpace.SetActive(!isHaveJp);
        }
    }
}
