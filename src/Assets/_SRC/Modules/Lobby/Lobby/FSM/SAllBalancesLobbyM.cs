/*
 * Lobby state that shows the all-balances window while it is active. Close returns to Ready, and
 * picking a balance item makes that item's referrer the current one before moving to the state
 * GetFirstState returns.
 */
namespace SolreTec.RocketGameMobile.Lobby
{
    public class SAllBalancesLobbyM : BaseStateLobbyM
    {
        public override string StateName => "AllBalances";

        public SAllBalancesLobbyM()
        {
            AddEnter(Enter);
            AddExit(Exit);
            Bind<string>("OnBtn", OnBtn);
            Bind<long>("OnBalanceItemClick", OnBalanceItemClick);
        }

        private void Enter()
        {
            Model.Set("WindowAllBalances", true);
        }

        private void OnBtn(string btn)
        {
            if (btn == "Close")
            {
                Parent.Change("Ready");
            }
        }

        private void OnBalanceItemClick(long referrerId)
        {
            // Set before the state change so the next state already reads the chosen referrer id.
            ReferrerUtils.ReferrerId = referrerId;
            Parent.Change(GetFirstState());
        }

        private void Exit()
        {
            Model.Set("WindowAllBalances", false);
        }
    }
}
