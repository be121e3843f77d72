/*
 * Labels one indexed player place. The localized place text receives Index, the place container
 * shows for indexes above 1, and the balance container shows only for index 1.
 */
using org.ElvoMex.Core.Translation;
using SolreTec.Common.Tools.Indexing;
using TMPro;
using UnityEngine;

namespace SolreTec.RocketGameWL._SRC
{
    public class WlRocketPlaceContainer : AIndexedBinder
    {
        [SerializeField] private TMP_Text _placeText;
        [SerializeField] private GameObject _placeContainer;
        [SerializeField] private GameObject _balanceContainer;

        protected override void Bind()
        {
            base.Bind();
            
            _placeText.text = Text.Get("app.rocket_web.place", Index);
             // An index of 0 or below hides both containers.
             _placeContainer.SetActive(Index > 1);
             _balanceContainer.SetActive(Index == 1);
        }
    }
}
