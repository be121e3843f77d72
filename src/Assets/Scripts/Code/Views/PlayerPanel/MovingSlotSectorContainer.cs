/*
 * Holds one visible cell of the slot strip, and MovingSlotView swaps its sprite as the strip
 * scrolls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    public class MovingSlotSectorContainer : MonoBehaviour
    {
        [SerializeField] private Image _slotImage;

        public void SetSlotImage(Sprite slotSprite)
        {
            _slotImage.sprite = slotSprite;
        }
    }
}
