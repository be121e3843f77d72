/*
 * Shows one jackpot slot in the UI: JackpotItem listens for changes to the model's "Jackpots"
 * list, picks the entry whose Order equals its configured _order, and hands it to a
 * JackpotItemView that fills in the name, the formatted accumulated amount and the minimum bet.
 * The view is hidden while no entry matches.
 */
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using UnityEngine;
using ZalmeNo.Internal.Proto.Stellar;

namespace RocketGame.UI.Jp
{
    public class JackpotItem : Binder
    {
        [SerializeField] private int _order;
        [SerializeField] private JackpotItemView _view;

        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind(Constants.OnChanged("Jackpots"), UpdateItem);
            UpdateItem();
        }

        private void UpdateItem()
        {
            // A missing Jackpots value falls back to an empty list, so the item hides rather than
            // failing; if several entries share the order, the first one wins.
            var jackpot = Model.Get("Jackpots", new List<PEventJackpot>()).FirstOrDefault(j => j.Order == _order);
            _view.gameObject.SetActive(jackpot != null);
            if (jackpot != null)
            {
                _view.SetJackpot(jackpot);
            }
        }
    }

    public class JackpotItemView : MonoBehaviour
    {
        [SerializeField] private TMPro.TMP_Text _name;
        [SerializeField] private TMPro.TMP_Text _value;

        public void SetJackpot(PEventJackpot jackpot)
        {
            _name.text = jackpot.JackpotName;
            _value.text = GameUtils.FormatValue(jackpot.Accumulate);
            SetMinBet(jackpot.MinBet);
        }

        /// <summary>
        /// Does nothing here; it is virtual so a derived view can show the minimum bet.
        /// </summary>
        public virtual void SetMinBet(long value)
        {
        }
    }
}
