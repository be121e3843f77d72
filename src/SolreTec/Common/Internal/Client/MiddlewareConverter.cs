/*
 * Translates between the middleware request and response types and the Stellar protobuf messages,
 * copying fields one to one and attaching the token; it also holds a MwWebConverter for web-module
 * messages. Its mapping methods are virtual, so a derived converter can change them.
 */
using System.Linq;
using Google.Protobuf;
using SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.Client
{
    public class MiddlewareConverter
    {
        public MwWebConverter MwWebConverter { get; }

        public MiddlewareConverter() : this(new MwWebConverter())
        {
        }

        protected MiddlewareConverter(MwWebConverter webConverter)
        {
            MwWebConverter = webConverter;
        }

        /// <summary>
        /// A null token becomes an empty byte string, since protobuf message fields do not accept
        /// null.
        /// </summary>
        public virtual PRequest ToRequest(MwRequest request, ByteString token)
        {
            return new PRequest
            {
                Token = token ?? ByteString.Empty,
                Module = request.Module,
                Connection = request.Connection,
                PlayersCount = request.PlayersCount,
                MobileOtp = request.MobileOtp,
                Referrer = request.Referrer,
                SkipFormats = request.SkipFormats,
                Ping = request.Ping,
                Plinko = request.Plinko
            };
        }

        public virtual MwResponse ToResponse(PResponse response)
        {
            // Status is cast by numeric value, so the members of both status enums must line up.
            var res = new MwResponse
            {
                Status = (MwResponseGameStatus)response.Status,
                StatusDescription = response.StatusDescription,
                Device = response.Device,
                Plinko = response.Plinko
            };
            res.Balances.Add(response.Balances);
            // Each wire event becomes a new MwGameEvent, with its type cast by number and the wire
            // field Client mapped to ClientId.
            res.Events.AddRange(response.Events.Select(e => new MwGameEvent
            {
                Type = (EGameEventType)e.Type,
                Amount = e.Amount,
                Place = e.Place,
                AdditionalId = e.AdditionalId,
                Token = e.Token,
                ClientId = e.Client,
                DeviceId = e.DeviceId
            }));
            return res;
        }
    }
}
