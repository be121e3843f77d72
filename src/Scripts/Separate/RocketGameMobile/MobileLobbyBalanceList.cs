/*
 * Feeds the pooled balance list from AllBalances, highest value first. It skips referrer 0 and
 * keeps positive balances plus the current referrer's own entry whatever its value.
 */
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Lists;
using ZalmeNo.Internal.Proto.Stellar;
using System.Collections.Generic;
using System.Linq;

namespace SolreTec.RocketGameMobile
{
    public class MobileLobbyBalanceList : ItemsListPoolReactive<MobileLobbyBalanceItem, PBalance>
    {
        protected override string Field => "AllBalances";

        protected override void UpdateList()
        {
            var balances = Model.GetList(Field, new List<PBalance>());

            RefreshList(
                balances.Where(b => 
                                    b.Referrer != 0 && 
                                    (b.Value > 0 || (long) b.Referrer == GlobalModelFields.ReferrerId))
                    .OrderByDescending(b => b.Value)
                    .ToList());
        }
    }
}
