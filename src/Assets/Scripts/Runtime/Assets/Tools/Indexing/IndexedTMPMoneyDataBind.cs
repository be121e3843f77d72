/*
 * Shows a per-player money value from the model as formatted text and keeps it current. Awake
 * caches the TMP_Text and writes the field's value, which defaults to 0. Bind subscribes to the
 * matching Changed event and refreshes again, and Unbind removes that subscription. CommonUtils
 * builds both the field name and the event name from Index and the configured model name.
 */
using org.ElvoMex.Core;
using SolreTec.Common;
using SolreTec.Common.Tools.Indexing;
using TMPro;
using UnityEngine;

namespace SolreTec.Piggy.Tools.Indexing
{
    [RequireComponent(typeof(TMP_Text))]
    public class IndexedTMPMoneyDataBind : AIndexedBinder
    {
        [SerializeField] private string _textModelName;
        
        private TMP_Text _text;
        
        public IndexedTMPMoneyDataBind()
        {
            AddAwake(AwakeMoneyDataBind);
        }
        
        void AwakeMoneyDataBind()
        { 
            _text = GetComponent<TMP_Text>();
            
            // Filling the text here means it shows a value as soon as the component wakes, whether
            // or not Bind has run.
            SetTextValue(Model.Get(CommonUtils.Field(Index, _textModelName), 0L));
        }

        protected override void Bind()
        {
            Model.EventManager.Bind<long>(CommonUtils.Event(Index, _textModelName + "Changed"), SetTextValue);
            SetTextValue(Model.Get(CommonUtils.Field(Index, _textModelName), 0L));
            
            base.Bind();
        }
        
        protected override void Unbind()
        {
            Model.EventManager.UnBind<long>(CommonUtils.Event(Index, _textModelName + "Changed"), SetTextValue);
        }
        
        private void SetTextValue(long fieldValue)
        {
            // A missing or destroyed text component makes this handler return without doing
            // anything.
            if (!_text)
                return;
            
            _text.text = GameUtils.FormatValue(fieldValue);
        }
    }
}
