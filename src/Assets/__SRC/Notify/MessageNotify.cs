/*
 * Shows a toast. BindOnStart ties the OnMessageNotify event, which other code raises with an int
 * and a string, to Notify, and Notify sets the text, the background sprite and the Show trigger.
 */
using System;
using org.ElvoMex.Core;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile.Notify
{
    public class MessageNotify : Binder
    {
        [SerializeField] private Animator _anim;
        [SerializeField] private Image _back;
        [SerializeField] private TMPro.TMP_Text _textField;
        [SerializeField] private Sprite[] _sprites;
        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind<int, string>("OnMessageNotify", Notify);
        }

        public void Notify(int back, string text)
        {
            _textField.text = text;
            // The index is clamped, so with three sprites a back of 5 uses sprite 2 and a back of
            // -1 uses sprite 0.
            _back.sprite = _sprites[Math.Clamp(back, 0, _sprites.Length-1)];
            _anim.SetTrigger("Show");
        }
    }
}
