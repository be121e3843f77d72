using org.ElvoMex.Core.Translation;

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
            Model.Set("BalanceChangedText", Text.Get("app.rocket_mobile.lobby.balance_changed", ReferrerUtils.ReferrerId, Model.GetString("SelectedBalanceText")));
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
