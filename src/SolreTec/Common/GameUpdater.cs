/*
 * Drives a polling loop from a per-frame tick: DoUpdate advances an internal clock, runs delayed
 * actions that are due, refreshes a Disconnect flag in the model and starts a new Request when
 * none is in flight and the interval has passed. Subclasses supply Request and ApplyResponse,
 * while the base measures latency, records when the last answer came and schedules the next poll
 * one second after the previous request completes or fails. Only one request runs at a time,
 * because _requesting stays set until completion or error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using log4net;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common
{
    public abstract class GameUpdater
    {
        private const float RequestIntervalSeconds = 1f;
        /// <summary>
        /// Seven seconds or more without a response sets Disconnect to true.
        /// </summary>
        private const double DisconnectSeconds = 7;

        private readonly ILog _log = LogManager.GetLogger("GameUpdater");
        /// <summary>
        /// One-shot delayed actions, each paired with the internal clock time at which it becomes
        /// due.
        /// </summary>
        private readonly List<KeyValuePair<float, Action>> _once = new List<KeyValuePair<float, Action>>();
        private readonly bool _needGoToDisconnect;
        private readonly Stopwatch _requestWatch = new Stopwatch();
        private IDisposable _request;
        private bool _requesting;
        /// <summary>
        /// Sum of the deltas passed to DoUpdate; all scheduling uses this clock, while
        /// ResponseLastTime uses wall time.
        /// </summary>
        private float _time;
        private float _nextRequestTime;

        protected DynamicModel Model { get; }
        protected IGameClientMainRequester GameClient { get; }
        /// <summary>
        /// Starts at construction time, so Disconnect stays false for the first seven seconds even
        /// before any answer.
        /// </summary>
        protected DateTime ResponseLastTime { get; set; } = DateTime.Now;

        protected GameUpdater(DynamicModel model, IGameClientMainRequester gameClient, bool needGoToDisconnect = true)
        {
            Model = model;
            GameClient = gameClient;
            _needGoToDisconnect = needGoToDisconnect;
        }

        protected abstract IObservable<MwResponse> Request();

        protected abstract void ApplyResponse(MwResponse res);

        protected virtual void ApplyError(Exception err)
        {
            _log.Warn("Update request failed: " + err.Message);
        }

        protected virtual void PingLog()
        {
            _log.Debug($"Update request answered in {_requestWatch.ElapsedMilliseconds} ms");
        }

        protected virtual bool CheckAvailableBalanceUpdate()
        {
            return true;
        }

        protected virtual void CheckDisconnect()
        {
            if (_needGoToDisconnect)
            {
                Model.Set("Disconnect", DateTime.Now.Subtract(ResponseLastTime).TotalSeconds >= DisconnectSeconds);
            }
        }

        /// <summary>
        /// At clock 10 with a delay of 2.5, the action runs on the first DoUpdate where the clock
        /// reaches 12.5, and is then dropped.
        /// </summary>
        protected void AddOne(Action action, float delaySeconds)
        {
            _once.Add(new KeyValuePair<float, Action>(_time + delaySeconds, action));
        }

        protected void InsertMetric(MwRequest request)
        {
            // Stamps the request with the current UTC time in Unix milliseconds.
            request.Ping = new PPing { Time = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
        }

        public void DoUpdate(float deltaTime)
        {
            _time += deltaTime;

            // Walking backwards keeps indices valid while due entries are removed; each entry is
            // removed before it runs, so an action that calls AddOne appends past the current
            // index and is not revisited in this pass.
            for (var i = _once.Count - 1; i >= 0; i--)
            {
                if (_once[i].Key <= _time)
                {
                    var action = _once[i].Value;
                    _once.RemoveAt(i);
                    action();
                }
            }

            // While balance updates are unavailable, polling pauses and ResponseLastTime is kept
            // current, so the pause is never reported as a disconnect.
            if (!CheckAvailableBalanceUpdate())
            {
                ResponseLastTime = DateTime.Now;
                return;
            }

            CheckDisconnect();

            // A request that finishes at clock 20.3 sets the next poll time to 21.3.
            if (!_requesting && _time >= _nextRequestTime)
            {
                SendRequest();
            }
        }

        private void SendRequest()
        {
            _requesting = true;
            _requestWatch.Restart();
            // Completion and error both clear the in-flight state through FinishRequest, so the
            // next poll waits for one of them.
            _request = Request().Subscribe(res =>
            {
                // Each received value resets the disconnect timer before it is applied.
                ResponseLastTime = DateTime.Now;
                PingLog();
                ApplyResponse(res);
            }, err =>
            {
                ApplyError(err);
                FinishRequest();
            }, FinishRequest);
        }

        private void FinishRequest()
        {
            _requesting = false;
            _nextRequestTime = _time + RequestIntervalSeconds;
        }

        /// <summary>
        /// Stops the current request and drops pending delayed actions.
        /// </summary>
        public virtual void Dispose()
        {
            _request?.Dispose();
            _request = null;
            _once.Clear();
        }
    }
}
