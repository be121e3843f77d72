/*
 * Names the cause of a balance offset; EPiggyBalanceOffset reuses these numbers.
 */
namespace SolreTec.Piggy.Data
{
    public enum EPiggyBalanceReason
    {
        BetWin = 1,
        BonusWheel = 2
    }
}
