/*
 * Maps web-module protobuf messages to middleware responses: requests carry only the place count,
 * replies become an Ok or Error status plus at most one balance, and module events become
 * balance-change and jackpot game events.
 */
using SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Internal.Proto.GalleNo;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.Client
{
    public class MwWebConverter
    {
        /// <summary>
        /// Only code 200 counts as success; any other code gives Error with the reply's error text.
        /// </summary>
        private const uint CodeOk = 200;

        public virtual PWebModuleRequest ToRequest(MwRequest request)
        {
            return new PWebModuleRequest
            {
                PlaceCount = request.PlayersCount?.PlayerCount ?? 0
            };
        }

        public virtual MwResponse ToResponse(PWebModuleResponse response, PWebModuleRequest request)
        {
            var res = new MwResponse
            {
                Status = response.Code == CodeOk ? MwResponseGameStatus.Ok : MwResponseGameStatus.Error,
                StatusDescription = response.Error
            };

            if (response.Balance != null)
            {
                res.Balances.Add(new PBalance
                {
                    Value = response.Balance.Credits,
                    Currency = response.Balance.Currency,
                    Place = (int)(response.Balance.Place != 0 ? response.Balance.Place : request.Place)
                });
            }

            return res;
        }

        public virtual MwResponse EventToResponse(PWebModuleEvent moduleEvent)
        {
            // One event can give zero, one or two game events, both using the event's place; an
            // event with neither part gives an empty response.
            var res = new MwResponse();

            if (moduleEvent.BillingEvent != null)
            {
                res.Events.Add(new MwGameEvent
                {
                    Type = EGameEventType.BalanceChanged,
                    Amount = moduleEvent.BillingEvent.Amount,
                    Place = (int)moduleEvent.Place
                });
            }

            if (moduleEvent.JackpotEvent != null)
            {
                res.Events.Add(new MwGameEvent
                {
                    Type = EGameEventType.Jackpot,
                    Amount = moduleEvent.JackpotEvent.Amount,
                    Place = (int)moduleEvent.Place
                });
            }

            return res;
        }
    }
}
