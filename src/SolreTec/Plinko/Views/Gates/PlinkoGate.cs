/*
 * Shows a Plinko gate's multiplier and rarity sprite; a RedrawGates event copies TrueKF into
 * DisplayKF and redraws. Bonus gates show the last sprite and "FREE".
 */
using System.Globalization;
using org.ElvoMex.Core;
using SolreTec.Plinko.Views.GridObjects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Plinko.Views.Gates
{
    public class PlinkoGate : Binder
    {
        [SerializeField] private GridNail _relatedNail;
        [SerializeField] private TextMeshProUGUI _kfText;
        [SerializeField] private Image _image;
        [SerializeField] private Sprite[] _raritySprites;

        public ulong TrueKF { get; set; }
        public ulong DisplayKF { get; set; }
        public int TrueRarity { get; set; }
        public bool BonusGate { get; set; }
        public GridNail RelatedNail => _relatedNail;

        protected override void BindOnStart()
        {
            AutoBind("RedrawGates", RedrawNextKF);
        }

        public static int GateEventToRarity(int gateEvent)
        {
            // Gate events outside 0..2 are clamped; for example, 5 gives 2 and -1 gives 0.
            return Mathf.Clamp(gateEvent, 0, 2);
        }

        public void RedrawNextKF()
        {
            DisplayKF = TrueKF;
            Redraw();
        }

        public void Redraw()
        {
            _image.sprite = _raritySprites[BonusGate ? _raritySprites.Length - 1 : TrueRarity];
            // KF is stored in hundredths: 150 shows "x1.5", 12345 shows "x123.45" and 0 shows
            // nothing. The invariant culture keeps the dot as the separator.
            _kfText.text = BonusGate ? "FREE" : DisplayKF == 0 ? "" : "x" + (DisplayKF / 100m).ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
