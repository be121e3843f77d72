/*
 * Adds the piggy section to the base middleware conversion in both directions. Outgoing, a
 * request's piggy fields are copied into the protocol request only when present. Incoming, the
 * state status, places, bets and jackpots are rebuilt as middleware types, and info and settings
 * are added only when the server sent them.
 */
using System.Linq;
using Google.Protobuf;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Piggy
{
    public class PiggyMiddlewareConverter : MiddlewareConverter
    {
        public override PRequest ToRequest(MwRequest request, ByteString token)
        {
            var res = base.ToRequest(request, token);
            // Requests without a piggy payload go out exactly as the base converter built them.
            if (request.Piggy != null)
            {
                res.Piggy = new PPiggyRequest
                {
                    GamePing = request.Piggy.GamePing,
                    RequestCurrentBets = request.Piggy.RequestCurrentBets,
                    RequestJackpotsInfo = request.Piggy.RequestJackpotsInfo,
                    RequestState = request.Piggy.RequestState,
                    HitPlace = request.Piggy.HitPlace,
                    Bet = request.Piggy.Bet
                };
            }

            return res;
        }

        public override MwResponse ToResponse(PResponse response)
        {
            var res = base.ToResponse(response);
            var piggy = response.Piggy;
            // Without a piggy section, the response's Piggy stays unset, which PiggyGameClient
            // checks before touching piggy data.
            if (piggy == null)
            {
                return res;
            }

            // Only the status is carried into the game state.
            res.Piggy = new MwPiggyResponse { State = new MwGameState { Status = piggy.State } };
            res.Piggy.Places.AddRange(piggy.Places.Select(p => new MwPiggyPlace { Place = p.Place, Status = p.Status, Energy = p.Energy, Stars = p.Stars }));
            res.Piggy.Bets.AddRange(piggy.Bets.Select(b => new MwPiggyBetPlace { Place = b.Place, Win = b.Win, BonusWin = b.BonusWin, BonusMultiplier = b.BonusMultiplier }));
            res.Piggy.Jackpots.AddRange(piggy.Jackpots);
            if (piggy.Info != null)
            {
                // AvailableBets is turned into an array here.
                res.Piggy.Info = new MwGameInfo
                {
                    DefaultBet = piggy.Info.DefaultBet,
                    AvailableBets = piggy.Info.AvailableBets.ToArray(),
                    ValueFormat = piggy.Info.ValueFormat
                };
            }

            if (piggy.Settings != null)
            {
                // Settings keep the tick interval, energy loss per tick, energy gain per hit and
                // minimum stars for the bonus game.
                res.Piggy.Settings = new MwGamePiggySettings
                {
                    TickIntervalMs = piggy.Settings.TickIntervalMs,
                    EnergyPercentLossPerTick = piggy.Settings.EnergyPercentLossPerTick,
                    EnergyGainPerHit = piggy.Settings.EnergyGainPerHit,
                    MinStarsForBonusGame = piggy.Settings.MinStarsForBonusGame
                };
            }

            return res;
        }
    }
}
