/*
 * Holds the outcome of one dropped ball: win amount, target values, bonus and free-ball flags, its
 * Lose, Win or Bonus state, and any goals received.
 */
using System.Collections.Generic;
using SolreTec;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Plinko.Data
{
    public class DropData
    {
        public enum BallTypes
        {
            Lose = 0,
            Win = 1,
            Bonus = 2
        }

        public ulong WinAmount;
        public ulong TargetKF;
        public bool Bonus;
        public bool FreeBall;
        /// <summary>
        /// -1 is the default for both gate and rarity until a value is assigned.
        /// </summary>
        public int TargetGateID = -1;
        public int KFRarity = -1; 
        public ulong FreeBallNextKF;
        public BallTypes State;
        public BonusData BonusInfo;
        public IList<PPlinkoGoal> ReceivedGoals;
    }
}
