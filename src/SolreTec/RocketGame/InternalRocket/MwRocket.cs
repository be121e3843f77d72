/*
 * Defines the request, state and response shapes the rocket client exchanges through the
 * middleware. A response is built from a base MwResponse and then carries optional rocket-specific
 * fields.
 */
using System.Collections.Generic;
using RocketGame.Game;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGame.InternalRocket
{
    public class MwRocketRequest : MwRequest
    {
        public PRocketAction Action { get; set; }
        public int Place { get; set; }
        public long Bet { get; set; }
        public long AutoTakeKf { get; set; }
    }

    public class MwRocketState : MwGameState
    {
        public ulong Round { get; set; }
        public long Kf { get; set; }
        public List<MwBet> Bets { get; set; } = new List<MwBet>();
    }

    public class MwRocketResponse : MwResponse
    {
        /// <summary>
        /// Copies status, description and device from the base response and adds its balances and
        /// events. State, Bets, Jackpots and the three flags stay null until set.
        /// </summary>
        public MwRocketResponse(MwResponse response)
        {
            Status = response.Status;
            StatusDescription = response.StatusDescription;
            Device = response.Device;
            Balances.Add(response.Balances);
            Events.AddRange(response.Events);
        }

        public MwRocketState State { get; set; }
        public List<MwBet> Bets { get; set; }
        public List<PEventJackpot> Jackpots { get; set; }
        /// <summary>
        /// Null means the response carries no maintenance data. The client reads BlockDevice and
        /// MobileClientDisable only when this is set.
        /// </summary>
        public bool? Maintenance { get; set; }
        public bool? BlockDevice { get; set; }
        public bool? MobileClientDisable { get; set; }
    }
}
