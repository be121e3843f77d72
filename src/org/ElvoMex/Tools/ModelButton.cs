/*
 * Connects a Button to the model by name: the model's button-enable field drives interactable, and
 * clicks raise a model event and an FSM "OnBtn" event.
 */
using org.ElvoMex.Core;
using UnityEngine;
using UnityEngine.UI;

namespace org.ElvoMex.Tools
{
    [RequireComponent(typeof(Button))]
    public class ModelButton : Binder
    {
        [SerializeField] private string _name;

        private Button _button;

        public ModelButton()
        {
            AddAwake(AwakeThis);
        }

        private void AwakeThis()
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnClick);
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            var field = Constants.BtnEnable(_name);
            // The button is enabled by default when the model holds no value.
            _button.interactable = Model.GetBool(field, true);
            AutoBind<bool>(Constants.OnChanged(field), enable => _button.interactable = enable);
        }

        private void OnClick()
        {
            // For example, _name "Play" raises "OnPlayClick"; the FSM call is skipped when Fsm is
            // null.
            Model.EventManager.Invoke("On" + _name + "Click");
            Fsm?.Invoke("OnBtn", _name);
        }
    }
}
