/*
 * Wraps a TMP_Text so text writes can be held back. While BlockSetText is true, SetText only
 * remembers the latest string, and clearing the block writes that cached string. BlockTime sets
 * the block and schedules its release after a wait. Any write that changes the displayed text
 * plays the optional AxAnim.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Tools.Anims.AnimCore;
using TMPro;
using UnityEngine;
using System;

namespace SolreTec.Piggy.Views {
    [RequireComponent(typeof(TMP_Text))]
    public class TextCacheSetter : MonoBehaviourTool
    {
        bool _blockSetText;

        /// <summary>
        /// Registers AwakeThis with the base class's awake hooks, which is how the component gets
        /// initialised.
        /// </summary>
        protected TextCacheSetter()
        {
            AddAwake(AwakeThis);
        }

        [SerializeField] private AxAnim _anim;

        string _cacheStr;

        TMP_Text _text;
        /// <summary>
        /// Fetches the component lazily, so calls made before Awake still reach the text.
        /// </summary>
        TMP_Text Text
        {
            get
            {
                if (_text == null)
                {
                    _text = GetComponent<TMP_Text>();
                }
                return _text;
            }
        }

        public bool BlockSetText
        {
            get => _blockSetText;
            set
            {
                _blockSetText = value;
                if(!value)
                    ApplyCacheText();
            }
        }

        void AwakeThis()
        {
            InitComponent();
        }

        //UI
        public void SetColor(Color clr)
        {
            Text.color = clr;
        }

        protected void InitComponent()
        {
            _text = GetComponent<TMP_Text>();
        }

        protected void SetTextToUI(string text)
        {
            // The animation plays only when the new text differs from what is shown.
            if (_anim != null && Text.text != text)
            {
                _anim.Play();
            }

            Text.text = text;
        }

        public void SetText(string text)
        {
            if (BlockSetText)
            {
                // Only the latest string is kept; earlier strings written while blocked are
                // dropped.
                _cacheStr = text;
                return;
            }
            SetTextToUI(text);
        }

        public void BlockTime(float time)
        {
            BlockSetText = true;

            // Each call builds a new path that clears the block after time seconds, which also
            // applies the cached text.
            Path = CPath.Create();

            Path.Wait(time).Action(() => { BlockSetText = false; });
        }

        void ApplyCacheText()
        {
            if (_cacheStr != null)
                SetTextToUI(_cacheStr);
            // The cache is cleared after use, so a later unblock does not rewrite an old string.
            _cacheStr = null;
        }
        
    }
}
