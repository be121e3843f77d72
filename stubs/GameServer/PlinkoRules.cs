// Stands in for the game server's Plinko rules: the board's goals, a drop paid by bet × its gate's multiplier, now and then a bonus of free drops.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using SolreTec.Internal.Proto.GalleNo;
using ZalmeNo.Internal.Proto.Stellar;

namespace GameServer
{
    internal class PlinkoRules : IGameRules
    {
        private const double LoseOdds = 0.3;
        private const double BonusOdds = 0.05;
        private const int FreeDrops = 3;
        private static readonly long[] Kfs = { 1000, 300, 120, 50, 150, 500 };
        private static readonly int[] Weights = { 1, 4, 10, 20, 8, 2 };

        private readonly ConcurrentQueue<double> _rolls = new ConcurrentQueue<double>();

        public void QueueRolls(IEnumerable<double> rolls)
        {
            foreach (var roll in rolls)
            {
                _rolls.Enqueue(roll);
            }
        }

        public void Handle(Account account, PWebModuleRequest request, PWebModuleResponse response)
        {
        }

        public void Handle(Account account, PRequest request, PResponse response)
        {
            if (request.Plinko == null)
            {
                return;
            }

            response.Plinko = new PPlinkoResponse();
            if (!request.Plinko.Drop)
            {
                response.Plinko.Goals.Add(new PPlinkoGoal());
                response.Plinko.Goals.Add(Kfs.Select(kf => new PPlinkoGoal { Kf = kf, Event = kf >= 500 ? 2 : kf >= 150 ? 1 : 0 }));
                return;
            }

            var bet = request.Plinko.Bet;
            lock (account)
            {
                if (bet <= 0 || account.Balance < bet)
                {
                    response.Status = PStatus.Error;
                    response.StatusDescription = "not enough balance";
                    return;
                }

                var roll = Roll();
                var drop = roll < LoseOdds ? new PPlinkoDrop()
                    : roll < LoseOdds + BonusOdds ? new PPlinkoDrop { Bonus = true }
                    : Land(bet, (roll - LoseOdds - BonusOdds) / (1 - LoseOdds - BonusOdds));
                response.Plinko.Drop = drop;
                for (var i = 0; drop.Bonus && i < FreeDrops; i++)
                {
                    response.Plinko.FreeDrops.Add(Land(bet, Roll()));
                }

                account.Balance += drop.Win + response.Plinko.FreeDrops.Sum(free => free.Win) - bet;
                response.Balances[0].Value = account.Balance;
            }
        }

        private double Roll()
        {
            return _rolls.TryDequeue(out var roll) ? roll : Random.Shared.NextDouble();
        }

        private static PPlinkoDrop Land(long bet, double roll)
        {
            var point = roll * Weights.Sum();
            var gate = 0;
            while (gate < Weights.Length - 1 && point >= Weights[gate])
            {
                point -= Weights[gate];
                gate++;
            }

            return new PPlinkoDrop { Gate = gate, Kf = Kfs[gate], Win = bet * Kfs[gate] / 100 };
        }
    }
}
