// Stands in for the Piggy game's server rules: hits paid from the wallet, stars, energy, the wheel's bonus and the jackpots.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZalmeNo.Internal.Proto.Stellar;

namespace GameServer
{
    internal sealed class PiggyRules : IGameRules
    {
        private const long DefaultBet = 100;
        private const int WinPercent = 45;
        private const int JackpotPercent = 2;
        private const int StarsForSpin = 5;
        private const long TickIntervalMs = 200;
        private const int EnergyLossPerTick = 1;
        private const int EnergyGainPerHit = 20;
        private const int MaxEnergy = 100;
        private static readonly int[] WinMultipliers = { 1, 2, 3 };
        private static readonly int[] WheelMultipliers = { 2, 5, 10 };
        private static readonly TimeSpan WinStateTime = TimeSpan.FromSeconds(6);

        private class PlaceState
        {
            public int Stars;
            public double Energy;
            public DateTime EnergyTime = DateTime.UtcNow;
            public bool LastWon;
        }

        private readonly Random _random = new Random();
        private readonly ConcurrentQueue<double> _rolls = new ConcurrentQueue<double>();
        private readonly Dictionary<(string, int), PlaceState> _places = new Dictionary<(string, int), PlaceState>();
        private readonly List<PEventJackpot> _jackpots = new List<PEventJackpot>
        {
            new PEventJackpot { JackpotId = 1, JackpotName = "Mini", Accumulate = 5000, Order = 3 },
            new PEventJackpot { JackpotId = 2, JackpotName = "Major", Accumulate = 20000, Order = 2 },
            new PEventJackpot { JackpotId = 3, JackpotName = "Grand", Accumulate = 100000, Order = 1 }
        };
        private DateTime _winUntil = DateTime.MinValue;

        public void QueueRolls(IEnumerable<double> rolls)
        {
            foreach (var roll in rolls)
            {
                _rolls.Enqueue(roll);
            }
        }

        public void Handle(Account account, SolreTec.Internal.Proto.GalleNo.PWebModuleRequest request, SolreTec.Internal.Proto.GalleNo.PWebModuleResponse response)
        {
        }

        public void Handle(Account account, PRequest request, PResponse response)
        {
            var piggy = request.Piggy ?? new PPiggyRequest();
            var result = new PPiggyResponse();
            lock (this)
            {
                if (piggy.HitPlace > 0 && !Hit(account, piggy, result, response))
                {
                    response.Status = PStatus.Error;
                    response.StatusDescription = "insufficient balance";
                    return;
                }

                var count = Math.Max(1, (int)(request.PlayersCount?.PlayerCount ?? 1));
                for (var place = 1; place <= count; place++)
                {
                    var state = Place(account, place);
                    var energy = (int)Math.Ceiling(state.Energy);
                    result.Places.Add(new PPiggyPlace
                    {
                        Place = place,
                        Energy = energy,
                        Stars = state.Stars,
                        Status = energy == 0 ? 0 : state.LastWon ? 2 : 1
                    });
                }

                result.State = DateTime.UtcNow < _winUntil ? PEventGameState.None : PEventGameState.Play;
                if (piggy.RequestJackpotsInfo)
                {
                    result.Jackpots.Add(_jackpots.Select(j => j.Clone()));
                }
            }

            if (!request.SkipFormats)
            {
                result.Info = new PPiggyGameInfo { DefaultBet = DefaultBet, AvailableBets = { 100, 200, 500 } };
            }

            result.Settings = new PPiggySettings
            {
                TickIntervalMs = TickIntervalMs,
                EnergyPercentLossPerTick = EnergyLossPerTick,
                EnergyGainPerHit = EnergyGainPerHit,
                MinStarsForBonusGame = StarsForSpin
            };
            response.Balances[0].Value = account.Balance;
            response.Piggy = result;
        }

        private bool Hit(Account account, PPiggyRequest piggy, PPiggyResponse result, PResponse response)
        {
            var bet = piggy.Bet > 0 ? piggy.Bet : DefaultBet;
            var state = Place(account, piggy.HitPlace);
            var betPlace = new PPiggyBetPlace { Place = piggy.HitPlace };
            lock (account)
            {
                if (account.Balance < bet)
                {
                    return false;
                }

                account.Balance -= bet;
                betPlace.Win = Next(100) < WinPercent ? bet * WinMultipliers[Next(WinMultipliers.Length)] : 0;
                account.Balance += betPlace.Win;
                state.Stars++;
                if (state.Stars >= StarsForSpin)
                {
                    state.Stars = 0;
                    betPlace.BonusMultiplier = (uint)WheelMultipliers[Next(WheelMultipliers.Length)];
                    betPlace.BonusWin = bet * betPlace.BonusMultiplier;
                    account.Balance += betPlace.BonusWin;
                    _winUntil = DateTime.UtcNow + WinStateTime;
                }

                foreach (var jackpot in _jackpots)
                {
                    jackpot.Accumulate += bet / 20;
                }

                if (Next(100) < JackpotPercent)
                {
                    var jackpot = _jackpots[0];
                    account.Balance += jackpot.Accumulate;
                    response.Events.Add(new PEvent { Type = PEventType.Jackpot, Amount = jackpot.Accumulate, Place = piggy.HitPlace, AdditionalId = (long)jackpot.JackpotId });
                    jackpot.Accumulate = 5000;
                }
            }

            state.Energy = Math.Min(MaxEnergy, state.Energy + EnergyGainPerHit);
            state.LastWon = betPlace.Win > 0;
            result.Bets.Add(betPlace);
            return true;
        }

        private int Next(int max)
        {
            return _rolls.TryDequeue(out var roll) ? (int)(roll * max) : _random.Next(max);
        }

        private PlaceState Place(Account account, int place)
        {
            if (!_places.TryGetValue((account.Token, place), out var state))
            {
                _places[(account.Token, place)] = state = new PlaceState();
            }

            var now = DateTime.UtcNow;
            var ticks = (now - state.EnergyTime).TotalMilliseconds / TickIntervalMs;
            state.Energy = Math.Max(0, state.Energy - ticks * EnergyLossPerTick);
            state.EnergyTime = now;
            return state;
        }
    }
}
