/*
 * Displays one jackpot's name and accumulated amount, and plays a win state when a Jackpot or
 * GlobalJackpot game event carries this panel's jackpot id. SetData receives new data from
 * outside. During a win, _lockRefreshValue keeps incoming data from overwriting the won amount.
 * When the win sequence stops, the lock is released and the last data received is applied. Visual
 * states are entries of _states, and each entry switches its own objects and animations on or off.
 */
using SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Common.Internal.Middleware;
using org.ElvoMex.Core;
using org.ElvoMex.Tools.Anims.AnimCore;
using System;
using System.Collections.Generic;
using System.Linq;
using SolreTec.Piggy.Models.Player;
using ZalmeNo.Internal.Proto.Stellar;
using BelsaLio.Common.Models;
using TMPro;
using UnityEngine;

namespace SolreTec.Piggy.Views.Jackpot
{
    public class JackpotPanelView : Binder
    {
        [SerializeField]
        private string _jackpotName;

        [SerializeField]
        private GameObject _jackpotNameImage;

        [SerializeField]
        private TMP_Text _jackpotNameText;

        [SerializeField]
        private TMP_Text _jackpotCountText;

        [Space]
        [SerializeField]
        private float _winTime;

        [Space]
        [SerializeField]
        private List<JackpotItemState> _states;

        private PEventJackpot _jackpotData;
        private JackpotItemState _currentState;

        private bool _lockRefreshValue;
        private long _lastJackpotValue;

        public EJackpotItemState CurrentStateType { get; private set; }
        public string JackpotImageName => _jackpotName;
        /// <summary>
        /// Zero until SetData is called, so before then only events with AdditionalId 0 reach
        /// SetWin.
        /// </summary>
        public ulong JackpotId => _jackpotData?.JackpotId ?? 0;

        public JackpotPanelView()
        {
            AddAwake(AwakeThis);
            AddDisable(DisableThis);
        }

        private void AwakeThis()
        {
            // Forced because _lastJackpotValue already starts at 0; without force the text would
            // never be written for a zero amount.
            SetCount(0, true);
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind<MwGameEvent>(nameof(OnGameEvent), OnGameEvent);
            AutoBind<string>(nameof(OnCurrencyChanged), OnCurrencyChanged);
        }

        private void DisableThis()
        {
            Path.StopPath();
            _lockRefreshValue = false;
        }

        public virtual void SetData(PEventJackpot data)
        {
            _jackpotData = data;
            // The data is stored even while locked, so the release in SetWin applies the newest
            // value and not the one from before the win.
            if (_lockRefreshValue) return;
            SetName(data.JackpotName.ToUpper());
            SetCount(data.Accumulate);
        }

        private void SetName(string name)
        {
            if (name == _jackpotName)
            {
                _jackpotNameImage.SetActive(true);
                _jackpotNameText.gameObject.SetActive(false);
                return;
            }

            _jackpotNameImage.SetActive(false);
            _jackpotNameText.gameObject.SetActive(true);

            if (_jackpotNameText.text == name) return;

            _jackpotNameText.text = name;
        }

        private void SetCount(long count, bool force = false)
        {
            if (_lastJackpotValue == count && !force) return;
            _lastJackpotValue = count;

            _jackpotCountText.text = GameUtils.FormatValue(_lastJackpotValue);
        }

        private void OnCurrencyChanged(string newCurrency)
        {
            // Forces the unchanged amount to be written again, so the text is reformatted after a
            // currency change.
            SetCount(_lastJackpotValue, true);
        }

        private void OnGameEvent(MwGameEvent ev)
        {
            if (!gameObject.activeInHierarchy) return;

            if (ev.Type != EGameEventType.Jackpot && ev.Type != EGameEventType.GlobalJackpot) return;

            if ((long) JackpotId != ev.AdditionalId) return;

            SetWin(ev.Amount);
        }

        public void SetState(EJackpotItemState state, bool hard = false)
        {
            // The initial CurrentStateType is the enum's default value, so playing that state
            // first needs hard; hard also replays the current state.
            if (CurrentStateType == state && !hard) return;

            // A type with no entry in _states gives null: the current state is still stopped and
            // nothing plays.
            var targetState = _states.FirstOrDefault(s => s.Type == state);

            _currentState?.Stop();
            targetState?.Play();

            _currentState = targetState;
            CurrentStateType = state;
        }

        private void SetWin(long amount)
        {
            _lockRefreshValue = true;
            Path.StopPath();
            Path.Action(() =>
            {
                SetCount(amount);
                SetState(EJackpotItemState.Win);
            })
                .Wait(_winTime)
                .Action(() =>
                {
                    SetState(EJackpotItemState.Ready);
                })
                .Stop(() =>
                {
                    // Releases the lock and reapplies the stored data; DisableThis also clears the
                    // lock if the panel is disabled during a win.
                    _lockRefreshValue = false;
                    SetData(_jackpotData);
                }, false);
        }

        [Serializable]
        public class JackpotItemState
        {
            public EJackpotItemState Type;
            public GameObject[] StateObjects;
            public AxAnim[] Anims;

            public void Play()
            {
                foreach (var obj in StateObjects)
                    obj.gameObject.SetActive(true);

                foreach (var anim in Anims)
                    anim.Play();
            }

            public void Stop()
            {
                foreach (var obj in StateObjects)
                    obj.gameObject.SetActive(false);

                foreach (var anim in Anims)
                    anim.Stop();
            }
        }
    }
}
