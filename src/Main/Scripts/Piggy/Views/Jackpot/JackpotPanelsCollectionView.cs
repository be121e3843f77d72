/*
 * Spreads the model's "Jackpots" list over a fixed set of panels, once at start and whenever
 * "OnJackpotsChanged" fires. A jackpot whose uppercased name equals a panel's JackpotImageName
 * goes to that panel first. The remaining jackpots are ordered and dealt to the remaining panels
 * in array order. Extra panels are hidden and extra jackpots are not shown, and a missing or empty
 * list hides every panel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using org.ElvoMex.Core;
using SolreTec.Piggy.Models.Player;
using ZalmeNo.Internal.Proto.Stellar;
using UnityEngine;

namespace SolreTec.Piggy.Views.Jackpot
{
    public class JackpotPanelsCollectionView : Binder
    {
        [SerializeField]
        private JackpotPanelView[] _jackpotPanels;

        [SerializeField]
        private bool _setBiggerJackpotAtCenter = true;

        private DateTime _lockTime = DateTime.Now;
        private List<PEventJackpot> _jackpotsToShow = new List<PEventJackpot>();
        private List<PEventJackpot> _sortedJackpotsToShow = new List<PEventJackpot>();
        private List<JackpotPanelView> _jackpotPanelsToShow = new List<JackpotPanelView>();

        protected override void BindOnStart()
        {
            base.BindOnStart();
            // Moves the lock 10 seconds into the past, so the 5 second guard in UpdateList lets
            // the first update through.
            _lockTime = DateTime.Now.Subtract(TimeSpan.FromSeconds(10));
            AutoBind("OnJackpotsChanged", UpdateList);
            UpdateList();
        }

        protected void UpdateList()
        {
            if (DateTime.Now - _lockTime < TimeSpan.FromSeconds(5)) return;
            var jackpots = Model.Get<List<PEventJackpot>>("Jackpots", null);
            if (jackpots == null || jackpots.Count == 0)
            {
                Hide();
                return;
            }

            _jackpotPanelsToShow.Clear();
            _jackpotPanelsToShow.AddRange(_jackpotPanels);

            _jackpotsToShow.Clear();
            // Names are uppercased with the invariant culture, so a panel's JackpotImageName must
            // be in upper case to match.
            _jackpotsToShow.AddRange(jackpots.Select(data => new PEventJackpot(data) { JackpotName = data.JackpotName.ToUpper(CultureInfo.InvariantCulture) }));

            _sortedJackpotsToShow.Clear();

            SetNamedJackpots();

            // Every panel received a named jackpot, so nothing is left to fill.
            if (_jackpotPanelsToShow.Count == 0) return;

            IOrderedEnumerable<PEventJackpot> jpOrdered;
            if (_jackpotsToShow.Count == 0)
            {
                foreach (var panel in _jackpotPanelsToShow)
                    panel.gameObject.SetActive(false);

                return;
            }

            // The default order is by JackpotId. Once any jackpot has a nonzero Order, all of them
            // are sorted by Order with JackpotId breaking ties, so Orders 2, 0, 1 come out as 0,
            // 1, 2.
            jpOrdered = _jackpotsToShow.OrderBy(jp => jp.JackpotId);

            if (_jackpotsToShow.Any(j => j.Order != 0)) jpOrdered = _jackpotsToShow.OrderBy(jp => jp.Order).ThenBy(jp => jp.JackpotId);

            void SetNamedJackpots()
            {
                // Both loops run backwards so that RemoveAt leaves the indices still to be visited
                // unchanged; each panel takes at most one jackpot, the last match in the list.
                for (var i = _jackpotPanelsToShow.Count - 1; i >= 0; i--)
                {
                    var panel = _jackpotPanelsToShow[i];

                    for (var j = _jackpotsToShow.Count - 1; j >= 0; j--)
                    {
                        var jp = _jackpotsToShow[j];

                        if (jp.JackpotName == panel.JackpotImageName)
                        {
                            _jackpotPanelsToShow[i].SetData(jp);
                            _jackpotPanelsToShow[i].gameObject.SetActive(true);
                            _jackpotsToShow.RemoveAt(j);
                            _jackpotPanelsToShow.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            void TrySetBiggerJackpotAtCenter()
            {
                // Applies only when the first panel of the array was not taken by a named jackpot.
                // Removals keep array order, so that panel then sits at index 0 and receives slot
                // 0.
                if (_setBiggerJackpotAtCenter && _jackpotPanelsToShow.Contains(_jackpotPanels[0]))
                {
                    int index = 0;
                    // The list is not empty here, because UpdateList has already returned when no
                    // unnamed jackpots are left.
                    var max = _sortedJackpotsToShow[0].Accumulate;
                    
                    for (int i = 1; i < _sortedJackpotsToShow.Count; i++)
                    {
                        if (_sortedJackpotsToShow[i].Accumulate > max)
                        {
                            max = _sortedJackpotsToShow[i].Accumulate;
                            index = i;
                        }
                    }

                    // On a tie the earliest entry is kept; with Accumulate 100, 500, 300 the 500
                    // moves to the front, giving 500, 100, 300.
                    if (index != 0)
                    {
                        var temp = _sortedJackpotsToShow[index];
                        _sortedJackpotsToShow.RemoveAt(index);
                        _sortedJackpotsToShow.Insert(0, temp);
                    }
                }
            }
            _sortedJackpotsToShow.AddRange(jpOrdered);
            
            TrySetBiggerJackpotAtCenter();

            for (int i = 0; i < _jackpotPanelsToShow.Count; i++)
            {
                // When there are more panels than jackpots, the extra panels are hidden.
                if (i >= _sortedJackpotsToShow.Count)
                {
                    _jackpotPanelsToShow[i].gameObject.SetActive(false);
                    continue;
                }
                
                _jackpotPanelsToShow[i].gameObject.SetActive(true);

                _jackpotPanelsToShow[i].SetData(_sortedJackpotsToShow[i]);
            }
        }

        public void Hide()
        {
            foreach (var panel in _jackpotPanels) panel.gameObject.SetActive(false);
        }

    }
}
