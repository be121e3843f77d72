/*
 * Plain data types for the piggy game in the middleware layer: a request with flags that choose
 * which parts of state to fetch, plus a hit on a place with a bet, and a response that groups game
 * state, per-place status, bet results, jackpots, game info and tuning settings. MwIconPlaceData
 * holds per-place win display data with a currency and a format.
 */
using System.Collections.Generic;
using SolreTec.Internal.Proto.GalleNo;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.Middleware
{
    public class MwPiggyRequest
    {
        public PPing GamePing { get; set; }
        public bool RequestCurrentBets { get; set; }
        public bool RequestJackpotsInfo { get; set; }
        public bool RequestState { get; set; }
        public int HitPlace { get; set; }
        public long Bet { get; set; }
    }

    public class MwPiggyResponse
    {
        public MwGameState State { get; set; }
        /// <summary>
        /// These lists are created with the object and have no setters, so callers fill them in
        /// place.
        /// </summary>
        public List<MwPiggyPlace> Places { get; } = new List<MwPiggyPlace>();
        public List<MwPiggyBetPlace> Bets { get; } = new List<MwPiggyBetPlace>();
        public List<PEventJackpot> Jackpots { get; } = new List<PEventJackpot>();
        public MwGameInfo Info { get; set; }
        public MwGamePiggySettings Settings { get; set; }
    }

    public class MwPiggyPlace
    {
        public int Place { get; set; }
        public int Status { get; set; }
        public int Energy { get; set; }
        public int Stars { get; set; }
    }

    public class MwPiggyBetPlace
    {
        public int Place { get; set; }
        public long Win { get; set; }
        public long BonusWin { get; set; }
        public uint BonusMultiplier { get; set; }
    }

    public class MwGameInfo
    {
        public long DefaultBet { get; set; }
        public int[] AvailableBets { get; set; }
        public string ValueFormat { get; set; }
    }

    public class MwGamePiggySettings
    {
        public long TickIntervalMs { get; set; }
        public int EnergyPercentLossPerTick { get; set; }
        public int EnergyGainPerHit { get; set; }
        public int MinStarsForBonusGame { get; set; }
    }

    public class MwIconPlaceData
    {
        public int Place { get; set; }
        public PClientType ClientType { get; set; }
        public long Win { get; set; }
        public string Currency { get; set; }
        public string Format { get; set; }
    }
}
