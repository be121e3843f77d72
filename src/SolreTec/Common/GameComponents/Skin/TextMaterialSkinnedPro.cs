/*
 * Sets a TextMeshPro text colour from a skin index, wrapping modulo the colour count: with two
 * colours, index 5 picks the second, and no colours means no change.
 */
using TMPro;
using UnityEngine;

namespace SolreTec.Common.GameComponents.Skin
{
    public class TextMaterialSkinnedPro : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Color[] _colors = new Color[0];

        public int Index
        {
            set
            {
                if (_colors.Length > 0)
                {
                    _text.color = _colors[value % _colors.Length];
                }
            }
        }
    }
}
