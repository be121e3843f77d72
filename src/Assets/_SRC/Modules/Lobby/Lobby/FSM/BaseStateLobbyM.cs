/*
 * Base for lobby FSM states: typed getters over the shared Model, an OTP property that keeps
 * PinCode in step, a balance-count check, and a handler bound at construction to
 * OnReferrerChanged.
 */
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core.FiniteStateMachine;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGameMobile.Lobby
{
    public abstract class BaseStateLobbyM : FSMState
    {
        protected IGameClientMainRequester GameClient => Model.Get<IGameClientMainRequester>("GameClient");
        protected MobileLobbyGameClient LobbyClient => Model.Get<MobileLobbyGameClient>("LobbyGameClient");

        protected PMobileOTP MobileOtp
        {
            get => Model.Get<PMobileOTP>("MobileOtp");
            set
            {
                // A null OTP also clears PinCode.
                Model.Set("MobileOtp", value);
                Model.Set("PinCode", value?.Code ?? "");
            }
        }

        /// <summary>
        /// Counts balances whose referrer is nonzero and whose value is positive or whose referrer
        /// is the current one: referrers 0, 4 (value 0, current) and 9 (value 2) give 2, so the
        /// result is true.
        /// </summary>
        protected bool IsShowAllBalance => Model.GetList("AllBalances", new List<PBalance>())
            .Count(b => b.Referrer != 0 && (b.Value > 0 || (long)b.Referrer == ReferrerUtils.ReferrerId)) > 1;

        protected BaseStateLobbyM()
        {
            Bind<long>("OnReferrerChanged", OnReferrerChanged);
        }

        protected string GetFirstState()
        {
            return "CheckBalance";
        }

        protected virtual void OnReferrerChanged(long refId)
        {
            ReferrerUtils.ReferrerId = refId;
            Model.Set("BalanceChangedBackState", StateName);
            Parent.Change("BalanceChangedMessage");
        }
    }
}
