/*
 * Desktop player panel that adds border layout. It caches its RectTransform at awake and passes
 * that rect's width, together with the row details, to PiggyPlayerBorders.
 */
using UnityEngine;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    public class PiggyPlayerPanelDesktop : PiggyPlayerPanel
    {
        [SerializeField] private PiggyPlayerBorders _playerBorders;

        private RectTransform _playerRect;
        
        public PiggyPlayerPanelDesktop()
        {
            AddAwake(new System.Action[]
            {
                InitComponents,
            });
        }

        private void InitComponents()
        {
            _playerRect = GetComponent<RectTransform>();
        }

        public void SetBorderSettings(int playerAll, int indexThis, float areaWidth)
        {
            // The panel's awake must have run first, because _playerRect is assigned only in
            // InitComponents.
            _playerBorders.SetBorderSettings(playerAll, indexThis, areaWidth, _playerRect.rect.width);
        }
    }
}
