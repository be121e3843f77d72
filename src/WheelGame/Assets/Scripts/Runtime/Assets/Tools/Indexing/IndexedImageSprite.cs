/*
 * Shows a sprite chosen by player index. Setting Index stores the value and immediately replaces
 * the Image's sprite with the one the sprite collection returns for that index.
 */
using SolreTec.Common.GameComponents.Colors;
using SolreTec.Common.Tools.Indexing;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Piggy.Tools.Indexing
{
    public class IndexedImageSprite : MonoBehaviour, IIndexed
    {
        [SerializeField] private Image icon;
        [SerializeField] private PlayerColorSpriteCollection sprites;
        [SerializeField] private Sprite defaultSprite;

        private int _index;
        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                // This runs on every assignment, even when the index does not change.
                SetSpriteIndexed(_index);
            }
        }

        private void SetSpriteIndexed(int index)
        {
            icon.sprite = this.sprites.GetSprite(index);
        }
    }
}
