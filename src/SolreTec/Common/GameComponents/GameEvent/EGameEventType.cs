/*
 * Kinds of game events; MiddlewareConverter casts raw event types into this enum by numeric value,
 * so member order matters.
 */
namespace SolreTec.Common.GameComponents.GameEvent
{
    public enum EGameEventType
    {
        Unknown,
        BalanceChanged,
        CashIn,
        CashOut,
        Jackpot,
        GlobalJackpot,
        FinalBonus,
        ReferrerChanged
    }
}
