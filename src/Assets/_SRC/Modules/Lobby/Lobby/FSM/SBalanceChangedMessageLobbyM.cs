/*
 * Lobby state for the balance-changed message. On entry it opens the window and builds its text,
 * and it rebuilds the text when the referrer changes while the window is open. Ok or Close goes to
 * the state stored under BalanceChangedBackState, with GetFirstState() as the default argument.
 */
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Translation;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGameMobile.Lobby
{
    public class SBalanceChangedMessageLobbyM : BaseStateLobbyM
    {
        public override string StateName => "BalanceChangedMessage";

        public SBalanceChangedMessageLobbyM()
        {
            AddEnter(Enter);
            AddExit(Exit);
            Bind<string>("OnBtn", OnBtn);
        }

        private void Enter()
        {
            Model.Set("WindowBalanceChanged", true);
            UpdateText();
        }

        protected override void OnReferrerChanged(long refId)
        {
            ReferrerUtils.ReferrerId = refId;
            UpdateText();
        }

        private void UpdateText()
        {
            // Picks the first balance whose Referrer equals the current referrer id. If the list
            // is missing or nothing matches, balance is null and the text formats 0 with a null
            // format and currency.
            var balance = Model.GetList<PBalance>("AllBalances")?.FirstOrDefault(b => (long)b.Referrer == ReferrerUtils.ReferrerId);
            Model.Set("BalanceChangedText", Text.Get("app.rocket_mobile.lobby.balance_changed", ReferrerUtils.ReferrerId,
                GameUtils.FormatValue(balance?.Value ?? 0, balance?.ValueFormat, balance?.Currency)));
        }

        private void OnBtn(string btn)
        {
            if (btn == "Ok" || btn == "Close")
            {
                Parent.Change(Model.GetString("BalanceChangedBackState", GetFirstState()));
            }
        }

        private void Exit()
        {
            Model.Set("WindowBalanceChanged", false);
        }
    }
}
