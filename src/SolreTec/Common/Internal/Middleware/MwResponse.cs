/*
 * Data types for a middleware response. The response carries a status of Ok, Error or Expired, a
 * description, the device, Plinko and piggy payloads, balances and game events. Each event holds a
 * type, an amount, a place, an extra id, a token and client and device ids. A generic exception
 * carries a status of any type alongside its message.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.Collections;
using SolreTec.Common.GameComponents.GameEvent;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.Middleware
{
    public enum MwResponseGameStatus
    {
        Ok,
        Error,
        Expired
    }

    public class MwResponse
    {
        public MwResponseGameStatus Status { get; set; }
        public string StatusDescription { get; set; }
        public PDevice Device { get; set; }
        public PPlinkoResponse Plinko { get; set; }
        /// <summary>
        /// Balances and Events are get-only and created with the response, so they are never null
        /// and handlers can iterate them without checks.
        /// </summary>
        public RepeatedField<PBalance> Balances { get; } = new RepeatedField<PBalance>();
        public List<MwGameEvent> Events { get; } = new List<MwGameEvent>();
        public MwPiggyResponse Piggy { get; set; }

        public override string ToString()
        {
            // Shows the event count instead of the events themselves.
            return $"{Status} {StatusDescription} balances: {Balances} events: {Events.Count}";
        }
    }

    public class MwGameEvent
    {
        public EGameEventType Type { get; set; }
        public long Amount { get; set; }
        public int Place { get; set; }
        public long AdditionalId { get; set; }
        public ByteString Token { get; set; }
        public PClient ClientId { get; set; }
        public ulong DeviceId { get; set; }
    }

    public class MwGameState
    {
        public PEventGameState Status { get; set; }
    }

    public class GameTcpException<T> : Exception
    {
        public T Status { get; }

        public GameTcpException(T status, string message) : base(message)
        {
            Status = status;
        }
    }
}
