// Stands in for the Rocket game server: rounds on a timer (bet window, rising multiplier, crash at a random point),
// bets debited from the wallet, take and auto-take credited at the multiplier, state and own bets pushed to subscribers,
// jackpots grown by each bet and now and then paid to a bet that meets their minimum bet.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolreTec.Internal.Proto.GalleNo;
using ZalmeNo.Internal.Proto.Stellar;

namespace GameServer
{
    public sealed class RocketRules : IGameRules, IDisposable
    {
        private readonly object _lock = new object();
        private readonly Random _random = new Random();
        private readonly Dictionary<ulong, long> _jackpotSeeds;
        private readonly Dictionary<string, PEvent> _webJackpots = new Dictionary<string, PEvent>();
        private readonly List<(Account Account, PRocketBet Bet)> _bets = new List<(Account, PRocketBet)>();
        private readonly Action<Func<string, PResponse>, Func<string, PWebModuleEvent>> _push;
        private readonly Timer _timer;
        private PEventGameState _status = PEventGameState.Bet;
        private ulong _round = 1;
        private long _kf = 100;
        private long _crashKf;
        private DateTime _phaseStart = DateTime.UtcNow;

        public double BetSeconds { get; set; } = 5;
        public double PauseSeconds { get; set; } = 2;
        public double Growth { get; set; } = 0.2;
        public long MinCrashKf { get; set; } = 101;
        public long MaxCrashKf { get; set; } = 10000;
        public double JackpotChance { get; set; } = 0.02;
        public bool Maintenance { get; set; }
        public bool BlockDevice { get; set; }
        public bool MobileClientDisable { get; set; }
        internal List<PEventJackpot> Jackpots { get; } = new List<PEventJackpot>
        {
            new PEventJackpot { JackpotId = 1, JackpotName = "Mini", Accumulate = 5000, Order = 1, MinBet = 0 },
            new PEventJackpot { JackpotId = 2, JackpotName = "Major", Accumulate = 50000, Order = 2, MinBet = 100 }
        };

        internal RocketRules(Action<Func<string, PResponse>, Func<string, PWebModuleEvent>> push)
        {
            _push = push;
            _jackpotSeeds = Jackpots.ToDictionary(j => j.JackpotId, j => j.Accumulate);
            _timer = new Timer(_ => Tick(), null, 50, 50);
        }

        private void Tick()
        {
            lock (_lock)
            {
                var elapsed = (DateTime.UtcNow - _phaseStart).TotalSeconds;
                if (_status == PEventGameState.Bet && elapsed >= BetSeconds)
                {
                    _status = PEventGameState.Play;
                    _phaseStart = DateTime.UtcNow;
                    _crashKf = Math.Clamp((long)(97 / (1 - _random.NextDouble())), MinCrashKf, MaxCrashKf);
                }
                else if (_status == PEventGameState.Play)
                {
                    _kf = Math.Min((long)(100 * Math.Exp(Growth * elapsed)), _crashKf);
                    foreach (var (account, bet) in _bets.Where(b => b.Bet.Win == 0 && b.Bet.AutoTakeKf > 0 && _kf >= b.Bet.AutoTakeKf))
                    {
                        Take(account, bet, bet.AutoTakeKf);
                    }

                    if (_kf >= _crashKf)
                    {
                        _status = PEventGameState.None;
                        _phaseStart = DateTime.UtcNow;
                    }
                }
                else if (_status == PEventGameState.None && elapsed >= PauseSeconds)
                {
                    _status = PEventGameState.Bet;
                    _phaseStart = DateTime.UtcNow;
                    _round++;
                    _kf = 100;
                    _bets.Clear();
                }

                _push(token => new PResponse { Rocket = State(token) }, token => new PWebModuleEvent
                {
                    Module = "rocket",
                    RocketGeneratorState = new PRocketGeneratorState { Status = (uint)_status, Round = _round, Kf = _kf },
                    RocketGeneratorStakes = new PRocketGeneratorStakes { Stakes = { Own(token).Select(ToReceipt) } },
                    JackpotEvent = _webJackpots.Remove(token, out var won) ? new PJackpotWebEvent { Amount = won.Amount } : null,
                    Place = (uint)(won?.Place ?? 0)
                });
            }
        }

        void IGameRules.Handle(Account account, PRequest request, PResponse response)
        {
            lock (_lock)
            {
                var rocket = request.Rocket ?? new PRocketRequest();
                var error = Apply(account, rocket.Action, rocket.Place, rocket.Bet, rocket.AutoTakeKf, response.Events);
                response.Status = error == null ? PStatus.Ok : PStatus.Error;
                response.StatusDescription = error ?? "";
                response.Rocket = State(account.Token);
                foreach (var balance in response.Balances)
                {
                    balance.Value = account.Balance;
                }
            }
        }

        void IGameRules.Handle(Account account, PWebModuleRequest request, PWebModuleResponse response)
        {
            lock (_lock)
            {
                Enum.TryParse<PRocketAction>(request.Method, true, out var action);
                var events = new List<PEvent>();
                var error = Apply(account, action, (int)request.Place, (long)request.Bet, request.AutoTakeKf, events);
                foreach (var won in events)
                {
                    _webJackpots[account.Token] = won;
                }
                response.Code = error == null ? response.Code : 400;
                response.Error = error ?? "";
                response.Balance.Credits = account.Balance;
                response.GeneratorInfo = new PWebGeneratorInfo { GeneratorWsUrl = $"/v1/generator/rocket/{account.Token}" };
                response.RocketGeneratorState = new PRocketGeneratorState { Status = (uint)_status, Round = _round, Kf = _kf };
                response.RocketModuleState = new PModuleRocketState
                {
                    Maintenance = Maintenance, BlockDevice = BlockDevice, MobileClientDisable = MobileClientDisable,
                    Bets = { Own(account.Token).Select(ToReceipt) }
                };
                response.LocalJackpots = new PLocalJackpots
                {
                    Jackpots = { Jackpots.Select(j => new PLocalJackpot { Id = j.JackpotId, Name = j.JackpotName, Accumulate = (ulong)j.Accumulate, Order = j.Order, MinBet = j.MinBet }) }
                };
            }
        }

        private string Apply(Account account, PRocketAction action, int place, long amount, long autoTakeKf, IList<PEvent> events)
        {
            var own = _bets.FirstOrDefault(b => b.Account == account && b.Bet.Place == place).Bet;
            switch (action)
            {
                case PRocketAction.Bet:
                    if (Maintenance || BlockDevice || MobileClientDisable)
                        return "game blocked";
                    if (_status != PEventGameState.Bet || own != null)
                        return "bets closed";
                    if (amount <= 0 || account.Balance < amount)
                        return "not enough balance";
                    lock (account)
                    {
                        account.Balance -= amount;
                    }
                    _bets.Add((account, new PRocketBet { Place = place, Bet = amount, AutoTakeKf = autoTakeKf, Round = _round }));
                    PayJackpot(account, place, amount, events);
                    return null;
                case PRocketAction.Take:
                    if (_status != PEventGameState.Play || own == null || own.Win > 0)
                        return "nothing to take";
                    Take(account, own, _kf);
                    return null;
                case PRocketAction.Cancel:
                    if (_status != PEventGameState.Bet || own == null)
                        return "nothing to cancel";
                    lock (account)
                    {
                        account.Balance += own.Bet;
                    }
                    _bets.RemoveAll(b => b.Bet == own);
                    return null;
                default:
                    return null;
            }
        }

        private static void Take(Account account, PRocketBet bet, long kf)
        {
            bet.TakeKf = kf;
            bet.Win = bet.Bet * kf / 100;
            lock (account)
            {
                account.Balance += bet.Win;
            }
        }

        private void PayJackpot(Account account, int place, long bet, IList<PEvent> events)
        {
            foreach (var jackpot in Jackpots)
            {
                jackpot.Accumulate += bet / 10;
            }

            var won = Jackpots.FirstOrDefault(j => bet >= j.MinBet && _random.NextDouble() < JackpotChance);
            if (won == null)
            {
                return;
            }
            lock (account)
            {
                account.Balance += won.Accumulate;
            }
            events.Add(new PEvent { Type = PEventType.Jackpot, Amount = won.Accumulate, Place = place, AdditionalId = (long)won.JackpotId });
            won.Accumulate = _jackpotSeeds[won.JackpotId];
        }

        private IEnumerable<PRocketBet> Own(string token)
        {
            return _bets.Where(b => b.Account.Token == token).Select(b => b.Bet);
        }

        private PRocketState State(string token)
        {
            return new PRocketState
            {
                Status = _status, Round = _round, Kf = _kf, Bets = { Own(token) }, Jackpots = { Jackpots },
                Maintenance = Maintenance, BlockDevice = BlockDevice, MobileClientDisable = MobileClientDisable
            };
        }

        private static PRocketReceipt ToReceipt(PRocketBet b)
        {
            return new PRocketReceipt { Place = (uint)b.Place, Bet = b.Bet, Win = b.Win, TakeKf = b.TakeKf, AutoTakeKf = b.AutoTakeKf, Round = b.Round };
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
