/*
 * Shows or hides the side borders and glows of one player panel in a row of panels, and thins the
 * borders when there are more than five players. The caller supplies the player count, this
 * panel's position in the row, the available width and the panel's own width.
 */
using System;
using UnityEngine;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    [Serializable]
    public class PiggyPlayerBorders
    {
        [SerializeField] private float _borderNormalSize = 12.2f;
        
        [SerializeField] private GameObject _glowLeft;
        [SerializeField] private GameObject _glowRight;

        [SerializeField] private RectTransform _borderLeft;
        [SerializeField] private RectTransform _borderRight;
        
        public void SetBorderSettings(int playersAll, int indexThis, float areaWidth, float playerWidth)
        {
            bool isFirst = indexThis == 0;
            bool isLast = indexThis == playersAll - 1;
            
            float panelsMaxWidth = playersAll * playerWidth;
            // The row counts as full screen when the panels' combined width meets or exceeds the
            // area, within 0.01.
            bool isFullScreen = panelsMaxWidth > areaWidth 
                                || org.ElvoMex.Core.Utils.StaticUtils.FEquals(panelsMaxWidth, areaWidth, .01f);
            
            // Up to five players keep full size. Eight players give 5/8 = 0.625, which is a border
            // of 7.625.
            float countMultiplier = 5f / Mathf.Max(5, playersAll);
            float borderSize = _borderNormalSize * countMultiplier;
            
            // Glows appear only at the outer ends of a row that does not fill the area.
            _glowLeft.SetActive(isFirst && !isFullScreen);
            _glowRight.SetActive(isLast && !isFullScreen);
            
            // When the row fills the area, only the outermost edges lose their border, and the
            // borders between panels stay.
            _borderLeft.gameObject.SetActive(!isFullScreen || !isFirst);
            _borderRight.gameObject.SetActive(!isFullScreen || !isLast);

            _borderLeft.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, borderSize);
            _borderRight.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, borderSize);
        }
    }
}
