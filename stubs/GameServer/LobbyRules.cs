// Stands in for the lobby's part of the game server: the device PIN per token, the wallet per token and referrer,
// the referrer check (the last digit of a referrer is the sum of its other digits modulo 10), the client's minimum version,
// and the pushed cash-in, cash-out and referrer events of a deposit.
using System;
using System.Collections.Concurrent;
using System.Linq;
using SolreTec.Internal.Proto.GalleNo;
using ZalmeNo.Internal.Proto.Stellar;

namespace GameServer
{
    public sealed class LobbyRules : IGameRules
    {
        private const long MaxReferrer = 999_999_999_999;
        private const long PinLifetimeMs = 60_000;

        private readonly Server _server;
        private readonly ConcurrentDictionary<string, PMobileOTP> _pins = new ConcurrentDictionary<string, PMobileOTP>();
        private readonly object _depositLock = new object();
        private long _depositReferrer;
        private long _depositAmount;

        public Version MinClientVersion { get; set; } = Version.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_MIN_VERSION"), out var version) ? version : new Version(1, 0);

        internal LobbyRules(Server server)
        {
            _server = server;
        }

        public void Deposit(string token, long referrer, long amount)
        {
            lock (_depositLock)
            {
                if (_server.Balance(token, referrer) + amount < 0)
                {
                    throw new InvalidOperationException("insufficient funds");
                }
                _depositReferrer = referrer;
                _depositAmount = amount;
                _server.Deposit(token, amount, referrer);
                _depositReferrer = 0;
            }
        }

        void IGameRules.Handle(Account account, PWebModuleRequest request, PWebModuleResponse response)
        {
        }

        void IGameRules.Handle(Account account, PRequest request, PResponse response)
        {
            var error = Check(request);
            if (error != null)
            {
                response.Status = PStatus.Error;
                response.StatusDescription = error;
                response.Balances.Clear();
                return;
            }

            if (request.MobileOtp != null)
            {
                response.Device = new PDevice { Otp = Pin(account.Token, request.MobileOtp.Create) };
            }
            AddBalances(account.Token, response);
        }

        void IGameRules.Push(Account account, PRequest subscription, PResponse push)
        {
            if (_depositReferrer == 0)
            {
                return;
            }
            push.Events.Add(new PEvent
            {
                Type = _depositAmount >= 0 ? PEventType.CashIn : PEventType.CashOut,
                Amount = _depositAmount,
                AdditionalId = _depositReferrer,
                Token = subscription.Token
            });
            if (_depositReferrer != subscription.Referrer)
            {
                push.Events.Add(new PEvent { Type = PEventType.ReferrerChanged, Amount = _depositReferrer, Token = subscription.Token });
            }
            AddBalances(account.Token, push);
        }

        private string Check(PRequest request)
        {
            if (!string.IsNullOrEmpty(request.ClientVersion) && Version.TryParse(request.ClientVersion, out var version) && version < MinClientVersion)
            {
                return "client version is too old";
            }
            if (request.Referrer > MaxReferrer)
            {
                return "The input value must not exceed 12 digits";
            }
            if (request.Referrer != 0 && !IsReferrer(request.Referrer))
            {
                return "record not found";
            }
            return null;
        }

        private static bool IsReferrer(long referrer)
        {
            var rest = referrer / 10;
            var sum = 0L;
            for (; rest > 0; rest /= 10)
            {
                sum += rest % 10;
            }
            return sum % 10 == referrer % 10;
        }

        private PMobileOTP Pin(string token, bool create)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return _pins.AddOrUpdate(token, _ => NewPin(now), (_, pin) => create || pin.ExpiresAt <= now ? NewPin(now) : pin);
        }

        private static PMobileOTP NewPin(long now)
        {
            return new PMobileOTP { Code = Random.Shared.Next(0, 1_000_000).ToString("000000"), ExpiresAt = now + PinLifetimeMs };
        }

        private void AddBalances(string token, PResponse response)
        {
            response.Balances.Clear();
            response.Balances.Add(_server.Wallets(token).Select(w => new PBalance { Referrer = (ulong)w.Referrer, Value = w.Balance, Place = 1 }));
        }
    }
}
