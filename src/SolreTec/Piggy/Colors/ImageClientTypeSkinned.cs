/*
 * Sets an image's sprite by client type, wrapping with modulo; for example, type value 5 with 3
 * sprites picks index 2. With no sprites, the image is left unchanged.
 */
using SolreTec.Internal.Proto.GalleNo;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Piggy.Colors
{
    public class ImageClientTypeSkinned : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Sprite[] _sprites = new Sprite[0];

        public void SetClientType(PClientType clientType)
        {
            if (_sprites.Length > 0)
            {
                _image.sprite = _sprites[(int)clientType % _sprites.Length];
            }
        }
    }
}
