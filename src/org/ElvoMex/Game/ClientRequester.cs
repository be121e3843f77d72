/*
 * Sends protobuf requests over an ITransport and pairs each response with its request by a
 * transaction id that subclasses read from both message types. ObservableSend packs and sends a
 * request and returns an observable that yields the matching response, an expiry response built by
 * the subclass, or an error on Dispose. OnData parses incoming bytes into a queue, and Update
 * drains that queue, completes waiting requests, hands unmatched responses to OnReceive, expires
 * overdue requests and pings after a quiet period. Init must run before ObservableSend, which
 * reads Config, and Update must be called regularly, since nothing is delivered without it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Google.Protobuf;
using log4net;
using org.ElvoMex.Internal;
using org.ElvoMex.Internal.Tools;
using org.ElvoMex.Internal.Transports;

namespace org.ElvoMex.Game
{
    public abstract class ClientRequester<TReq, TRes> : IDisposable
        where TReq : IMessage<TReq>
        where TRes : IMessage<TRes>, new()
    {
        /// <summary>
        /// One waiting request: the subject its caller observes and the UTC time after which
        /// ExpireRequests answers it.
        /// </summary>
        private class Pending
        {
            public AsyncSubject<TRes> Subject;
            public DateTime Expires;
        }

        private readonly SimplePacker<TReq> _packer;
        private readonly SimpleUnPacker<TRes> _unPacker;
        private readonly ITransport _transport;
        /// <summary>
        /// A ConcurrentQueue lets OnData enqueue from another thread while Update dequeues.
        /// </summary>
        private readonly ConcurrentQueue<TRes> _received = new ConcurrentQueue<TRes>();
        /// <summary>
        /// Keyed by transaction id; every access takes a lock on the dictionary itself.
        /// </summary>
        private readonly Dictionary<ByteString, Pending> _pending = new Dictionary<ByteString, Pending>();
        /// <summary>
        /// Seconds since the last send of any kind; both ObservableSend and the ping branch of
        /// Update reset it.
        /// </summary>
        private float _sinceLastSend;
        private ILog _logger;

        public TcpConfig Config { get; private set; }
        public Action<TRes> OnReceive { get; set; }

        protected ClientRequester(SimplePacker<TReq> packer, SimpleUnPacker<TRes> unPacker, ITransport transport)
        {
            _packer = packer;
            _unPacker = unPacker;
            _transport = transport;
        }

        protected abstract ByteString GetTrx(TReq request);
        protected abstract ByteString GetTrx(TRes response);
        protected abstract void SetExpiredStatus(TRes response);
        /// <summary>
        /// The default gives no ping, so the ping branch in Update only resets the timer.
        /// </summary>
        protected virtual TReq PingRequest => default;

        public void Init(TcpConfig config, ILog logger)
        {
            Config = config;
            _logger = logger;
            _transport.Connect(config, OnData);
        }

        public bool IsConnected()
        {
            return _transport.IsConnected;
        }

        private void OnData(byte[] data)
        {
            try
            {
                _received.Enqueue(_unPacker.UnPack(data));
            }
            catch (InvalidProtocolBufferException e)
            {
                _logger?.Error("Bad packet: " + e.Message);
            }
        }

        protected IObservable<TRes> ObservableSend(TReq request)
        {
            var trx = GetTrx(request);
            var subject = new AsyncSubject<TRes>();
            // A request without a transaction id cannot be matched, so its observable completes at
            // once with no value.
            if (trx != null)
            {
                lock (_pending)
                {
                    // A trx that is already pending is overwritten. A SendTimeoutMs of 0 or less
                    // never expires; for example, 3000 gives now plus 3 s.
                    _pending[trx] = new Pending
                    {
                        Subject = subject,
                        Expires = Config.SendTimeoutMs > 0 ? DateTime.UtcNow.AddMilliseconds(Config.SendTimeoutMs) : DateTime.MaxValue
                    };
                }
            }
            else
            {
                subject.OnCompleted();
            }

            if (Config.DebugMode)
            {
                _logger?.Debug("Send " + request);
            }

            // Any send postpones the next ping.
            _sinceLastSend = 0;
            _transport.Send(_packer.Pack(request));
            return subject.AsObservable();
        }

        public void Update(float deltaTime)
        {
            while (_received.TryDequeue(out var response))
            {
                // Responses with no trx, or with no waiting request, are unsolicited and go to
                // OnReceive.
                if (!TryComplete(GetTrx(response), response))
                {
                    OnReceive?.Invoke(response);
                }
            }

            ExpireRequests();

            _sinceLastSend += deltaTime;
            // For example, with PingTimeLoopMs 5000 at 60 fps, a ping goes out after about 300
            // frames without sends.
            if (Config != null && Config.PingTimeLoopMs > 0 && _sinceLastSend * 1000 >= Config.PingTimeLoopMs)
            {
                var ping = PingRequest;
                _sinceLastSend = 0;
                if (ping != null)
                {
                    ObservableSend(ping).Subscribe(_ => { }, e => _logger?.Warn("Ping failed: " + e.Message));
                }
            }
        }

        private bool TryComplete(ByteString trx, TRes response)
        {
            Pending pending;
            lock (_pending)
            {
                // The entry is removed under the lock, so a response and an expiry for the same
                // trx complete the subject only once.
                if (trx == null || !_pending.Remove(trx, out pending))
                {
                    return false;
                }
            }

            // The subject is completed outside the lock, so subscriber code does not run while the
            // dictionary is held.
            pending.Subject.OnNext(response);
            pending.Subject.OnCompleted();
            return true;
        }

        private void ExpireRequests()
        {
            // Keys are collected first because TryComplete removes entries, which cannot happen
            // during enumeration.
            var expired = new List<ByteString>();
            lock (_pending)
            {
                foreach (var pair in _pending)
                {
                    if (pair.Value.Expires <= DateTime.UtcNow)
                    {
                        expired.Add(pair.Key);
                    }
                }
            }

            foreach (var trx in expired)
            {
                // An expired request receives a normal value marked by SetExpiredStatus, not an
                // error.
                var response = new TRes();
                SetExpiredStatus(response);
                TryComplete(trx, response);
            }
        }

        public virtual void Dispose()
        {
            _transport.Dispose();
            lock (_pending)
            {
                foreach (var pending in _pending.Values)
                {
                    // Waiting callers get an error; responses still queued in _received are not
                    // touched here.
                    pending.Subject.OnError(new ObjectDisposedException(GetType().Name));
                }

                _pending.Clear();
            }
        }
    }
}
