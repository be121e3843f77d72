/*
 * Converts rocket game traffic between middleware types and two wire forms.
 * MiddlewareConverterRocket handles protocol requests and responses and hands an
 * MwWebConverterRocket to its base, while MwWebConverterRocket handles web module requests,
 * responses and events. Each adds rocket fields only when the request is an MwRocketRequest or the
 * incoming message carries the matching section. Every response it returns is an MwRocketResponse
 * wrapping the base result.
 */
using System.Linq;
using Google.Protobuf;
using RocketGame.Game;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Internal.Proto.GalleNo;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGame.InternalRocket
{
    public class MiddlewareConverterRocket : MiddlewareConverter
    {
        public MiddlewareConverterRocket() : base(new MwWebConverterRocket())
        {
        }

        public override PRequest ToRequest(MwRequest request, ByteString token)
        {
            var res = base.ToRequest(request, token);
            // Non-rocket requests pass through as the base converter built them.
            if (request is MwRocketRequest rocket)
            {
                res.Rocket = new PRocketRequest
                {
                    Action = rocket.Action,
                    Place = rocket.Place,
                    Bet = rocket.Bet,
                    AutoTakeKf = rocket.AutoTakeKf
                };
            }

            return res;
        }

        public override MwResponse ToResponse(PResponse response)
        {
            // Wrapped even when there is no rocket section, so callers always get an
            // MwRocketResponse.
            var res = new MwRocketResponse(base.ToResponse(response));
            if (response.Rocket == null)
            {
                return res;
            }

            // One list instance is shared by State.Bets and Bets, so changing one changes what the
            // other shows.
            var bets = response.Rocket.Bets.Select(b => new MwBet
            {
                Place = b.Place, Bet = b.Bet, Win = b.Win, TakeKf = b.TakeKf, AutoTakeKf = b.AutoTakeKf, Round = b.Round
            }).ToList();
            res.State = new MwRocketState { Status = response.Rocket.Status, Round = response.Rocket.Round, Kf = response.Rocket.Kf, Bets = bets };
            res.Bets = bets;
            res.Jackpots = response.Rocket.Jackpots.ToList();
            res.Maintenance = response.Rocket.Maintenance;
            res.BlockDevice = response.Rocket.BlockDevice;
            res.MobileClientDisable = response.Rocket.MobileClientDisable;
            return res;
        }
    }

    public class MwWebConverterRocket : MwWebConverter
    {
        public override PWebModuleRequest ToRequest(MwRequest request)
        {
            var res = base.ToRequest(request);
            if (request is MwRocketRequest rocket)
            {
                // The web method is the action's enum member name in lower case.
                res.Method = rocket.Action.ToString().ToLowerInvariant();
                // Place and bet are cast to the web message's unsigned types.
                res.Place = (uint)rocket.Place;
                res.Bet = (ulong)rocket.Bet;
                res.AutoTakeKf = rocket.AutoTakeKf;
            }

            return res;
        }

        public override MwResponse ToResponse(PWebModuleResponse response, PWebModuleRequest request)
        {
            var res = new MwRocketResponse(base.ToResponse(response, request));
            // Each section is applied independently, so a response may update bets, state or
            // jackpots on its own.
            if (response.RocketModuleState != null)
            {
                res.Bets = response.RocketModuleState.Bets.Select(ToBet).ToList();
                res.Maintenance = response.RocketModuleState.Maintenance;
                res.BlockDevice = response.RocketModuleState.BlockDevice;
                res.MobileClientDisable = response.RocketModuleState.MobileClientDisable;
            }

            if (response.RocketGeneratorState != null)
            {
                res.State = ToState(response.RocketGeneratorState);
            }

            if (response.LocalJackpots != null)
            {
                // Local jackpots are reshaped into the event jackpot type, with Accumulate cast to
                // long.
                res.Jackpots = response.LocalJackpots.Jackpots.Select(j => new PEventJackpot
                {
                    JackpotId = j.Id, JackpotName = j.Name, Accumulate = (long)j.Accumulate, Order = j.Order, MinBet = j.MinBet
                }).ToList();
            }

            return res;
        }

        public override MwResponse EventToResponse(PWebModuleEvent moduleEvent)
        {
            var res = new MwRocketResponse(base.EventToResponse(moduleEvent));
            // Events carry only generator state and stakes, so only State and Bets can change
            // here.
            if (moduleEvent.RocketGeneratorState != null)
            {
                res.State = ToState(moduleEvent.RocketGeneratorState);
            }

            if (moduleEvent.RocketGeneratorStakes != null)
            {
                res.Bets = moduleEvent.RocketGeneratorStakes.Stakes.Select(ToBet).ToList();
            }

            return res;
        }

        private static MwRocketState ToState(PRocketGeneratorState state)
        {
            // The generator status is cast to PEventGameState by numeric value.
            return new MwRocketState { Status = (PEventGameState)state.Status, Round = state.Round, Kf = state.Kf };
        }

        private static MwBet ToBet(PRocketReceipt b)
        {
            // The receipt place is cast to int; the other fields copy across by name.
            return new MwBet { Place = (int)b.Place, Bet = b.Bet, Win = b.Win, TakeKf = b.TakeKf, AutoTakeKf = b.AutoTakeKf, Round = b.Round };
        }
    }
}
