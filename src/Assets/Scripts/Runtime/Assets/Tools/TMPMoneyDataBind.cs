/*
 * Shows a model money value as formatted text and keeps it in sync. Hooks registered in the
 * constructor cache the TMP_Text on awake, subscribe and write the current value on start, and
 * unsubscribe on destroy. Unlike the indexed binder, the field and event names carry no player
 * index.
 */
using org.ElvoMex.Core;
using SolreTec.Common;
using SolreTec.Common.Tools.Indexing;
using TMPro;
using UnityEngine;

namespace SolreTec.Piggy.Tools
{
    [RequireComponent(typeof(TMP_Text))]
    public class TMPMoneyDataBind : MonoBehaviourTool
    {
        [SerializeField] private string _textModelName;
        private TMP_Text _text;
        
        public TMPMoneyDataBind()
        {
            AddAwake(AwakeThis);
            AddStart(Bind);
            AddDestroy(DestroyThis);
        }
        
        protected void AwakeThis()
        {
            _text = GetComponent<TMP_Text>();
        }

        private void Bind()
        {
            // The event name wraps the model name, so Balance listens to OnBalanceChanged.
            Model.EventManager.Bind<long>($"On{_textModelName}Changed", SetTextValue);
            // Writing right after subscribing makes the text correct before the first change event
            // arrives.
            SetTextValue(Model.Get<long>(_textModelName));
        }

        private void Unbind()
        {
            Model.EventManager.UnBind<long>($"On{_textModelName}Changed", SetTextValue);
        }

        private void SetTextValue(long fieldValue)
        {
            if (!_text)
                return;
            
            _text.text = GameUtils.FormatValue(fieldValue);
        }

        private void DestroyThis()
        {
            Unbind();
        }
    }
}
