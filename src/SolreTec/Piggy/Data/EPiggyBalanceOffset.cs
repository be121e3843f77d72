/*
 * Takes its values from EPiggyBalanceReason, so PiggyGameMain can cast between the two without
 * changing meaning.
 */
namespace SolreTec.Piggy.Data
{
    public enum EPiggyBalanceOffset
    {
        TakeBetWin = EPiggyBalanceReason.BetWin,
        TakeBonusWheel = EPiggyBalanceReason.BonusWheel
    }
}
