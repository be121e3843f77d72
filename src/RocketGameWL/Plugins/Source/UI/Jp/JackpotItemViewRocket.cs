/*
 * Extends the shared jackpot item view with a minimum bet line that is shown only for a positive
 * value.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Translation;
using RocketGame.UI.Jp;
using TMPro;
using UnityEngine;

namespace SolreTec.RocketGameWL.UI.Jp
{
    public class JackpotItemViewWL : JackpotItemView
    {
        [SerializeField] private GameObject _minBetContainer;
        [SerializeField] private TMP_Text _minBet;

        /// <summary>
        /// Zero or a negative value hides the container and leaves the old text in place. A
        /// positive value is formatted into the localized min-bet text.
        /// </summary>
        public override void SetMinBet(long value)
        {
            if (value > 0)
            {
                _minBetContainer.SetActive(true);
                _minBet.text = Text.Get("app.game.minbet_value", GameUtils.FormatValue(value));
            }
            else
            {
                _minBetContainer.SetActive(false);
            }
        }
    }
}
