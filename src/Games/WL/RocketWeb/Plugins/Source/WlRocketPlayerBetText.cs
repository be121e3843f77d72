/*
 * Keeps a button label showing one indexed player's bet, formatted through the localized key in
 * _format.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using SolreTec.Common.Tools.Indexing;
using TMPro;
using UnityEngine;

namespace SolreTec.RocketGameWL._SRC
{
    [RequireComponent(typeof(TMP_Text))]
    public class WlRocketPlayerBetText : AIndexedBinder
    {
        private TMP_Text _betBtnText;
        
        [SerializeField] private string _format = "app.rocket_web.buttons.bet";
        
        /// <summary>
        /// Both hooks run in the base class's awake and enable cycles, so the label also refreshes
        /// each time the component is enabled, not only on bind.
        /// </summary>
        public WlRocketPlayerBetText()
        {
            AddAwake(AwakeThis);
            AddEnable(OnBetChanged);
        }
        
        private void AwakeThis()
        {
            _betBtnText = GetComponent<TMP_Text>();
        }
        
        protected override void Bind()
        {
            base.Bind();
            
            // Listens for changes to the Bet field under this Index, then refreshes at once; a
            // missing Bet shows as 0. Unbind removes the same handler.
            Model.EventManager.Bind(Index.Field("Bet").OnChanged(), OnBetChanged);
            
            OnBetChanged();
        }
        
        protected override void Unbind()
        {
            base.Unbind();

            Model.EventManager.UnBind(Index.Field("Bet").OnChanged(), OnBetChanged);
        }

        private void OnBetChanged()
        {
            var bet = Model.GetInt(Index.Field("Bet"), 0);
            
            _betBtnText.text = Text.Get(_format, GameUtils.FormatValue(bet));
        }
    }
}
