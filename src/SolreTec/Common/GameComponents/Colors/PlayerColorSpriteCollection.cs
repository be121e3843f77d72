/*
 * Maps a one-based player index to a sprite: index 1 gets the first sprite, and zero, negative or
 * too-large indices give null.
 */
using UnityEngine;

namespace SolreTec.Common.GameComponents.Colors
{
    public class PlayerColorSpriteCollection : MonoBehaviour
    {
        [SerializeField] private Sprite[] _sprites = new Sprite[0];

        public Sprite GetSprite(int playerIndex)
        {
            return playerIndex > 0 && playerIndex <= _sprites.Length ? _sprites[playerIndex - 1] : null;
        }
    }
}
