/*
 * Keeps the lobby's shown balance in step with the current referrer id. The constructor binds the
 * model's ReferrerId change event to OnRefreshBalance. SetNewReferrer tracks the last id, raises a
 * notice on a real switch, then re-runs SinglePlayerBalanceUpdate on the stored AllBalances list.
 * That method picks the matching balance, writes it to the model and hands it to the callback.
 * HandleEvents feeds server referrer-change events into the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGameMobile._SRC.MobileLobby.Internal
{
    public class MobileBalanceHandler
    {
        private long _lastReferrerId;

        private DynamicModel _model;
        private Action<PBalance> _updatePlayerBalance;

        /// <summary>
        /// Balance selection uses this global value, not the id passed to SetNewReferrer.
        /// </summary>
        private long ReferrerId => GlobalModelFields.ReferrerId;

        public MobileBalanceHandler(DynamicModel model, Action<PBalance> updatePlayerBalance)
        {
            _model = model;
            _updatePlayerBalance = updatePlayerBalance;

            model.EventManager.Bind(Constants.OnChanged("ReferrerId"), OnRefreshBalance);
            model.Set("SelectedBalanceText", GameUtils.FormatValue(0));
        }

        public void SinglePlayerBalanceUpdate(List<PBalance> balances)
        {
            PBalance defaultBalance;
            // When no balance matches, a placeholder with empty currency and Place 1 is appended
            // to the caller's list, so the list stored under AllBalances then contains it.
            if (balances.Any(b => (long)b.Referrer == ReferrerId))
            {
                defaultBalance = balances.First(b => (long)b.Referrer == ReferrerId);
            }
            else
            {
                defaultBalance = new PBalance
                {
                    Currency = string.Empty,
                    Place = 1,
                    Referrer = (ulong)ReferrerId
                };
                balances.Add(defaultBalance);
            }

            _model.Set("AllBalances", balances);
            _model.Set("SelectedBalanceText",
                GameUtils.FormatValue(defaultBalance.Value, defaultBalance.ValueFormat, defaultBalance.Currency));

            _updatePlayerBalance.Invoke(defaultBalance);
        }

        public void SetNewReferrer(long referrerId, bool isNotify)
        {
            if (_lastReferrerId != referrerId)
            {
                // Only a switch between two nonzero ids notifies: 0 to 5 is silent, while 5 to 7
                // raises OnMessageNotify with background 0.
                if (isNotify && _lastReferrerId != 0 && referrerId != 0)
                {
                    _model.EventManager.Invoke("OnMessageNotify", 0,
                        Text.Get("app.rocket_mobile.notify.change_referrer"));
                }

                _lastReferrerId = referrerId;
            }

            // This runs even when the id is unchanged, so a change event carrying the same id
            // still refreshes the balance text.
            List<PBalance> balances = _model.GetList<PBalance>("AllBalances");
            if (balances != null)
            {
                SinglePlayerBalanceUpdate(balances);
            }
        }

        public void HandleEvents(List<MwGameEvent> gameEvents)
        {
            if (gameEvents == null) return;
            MwGameEvent ev = gameEvents
                .FirstOrDefault(ev => ev.Type == Common.GameComponents.GameEvent.EGameEventType.ReferrerChanged);

            if (ev != null && ev.Amount != 0)
            {
                SetNewReferrer(ev.Amount, false);
                Fsm.Invoke("OnReferrerChanged", ev.Amount);
            }
        }

        protected void OnRefreshBalance()
        {
            SetNewReferrer(ReferrerId, true);
        }
    }
}
