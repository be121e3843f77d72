/*
 * Sets an Image's sprite from a skin index, wrapping modulo the sprite count: with three sprites,
 * index 4 picks the second, and an empty array leaves the image unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Common.GameComponents.Skin
{
    public class ImageSpriteSkinned : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Sprite[] _sprites = new Sprite[0];

        public int Index
        {
            set
            {
                if (_sprites.Length > 0)
                {
                    _image.sprite = _sprites[value % _sprites.Length];
                }
            }
        }
    }
}
