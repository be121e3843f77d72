/*
 * Holds one bet record for a place and round, with stake, win and TakeKf values, and renders them
 * as one log line that leaves out AutoTakeKf.
 */
namespace RocketGame.Game
{
    public class MwBet
    {
        public int Place { get; set; }
        public long Bet { get; set; }
        public long Win { get; set; }
        public long TakeKf { get; set; }
        public long AutoTakeKf { get; set; }
        public ulong Round { get; set; }

        public override string ToString()
        {
            return $"place {Place} round {Round} bet {Bet} win {Win} take {TakeKf}";
        }
    }
}
