/*
 * Plain holder for a bonus event's name, free drop count and win amount.
 */
namespace SolreTec.Plinko.Data
{
    public class BonusData
    {
        public string EventName;
        public int FreeDrops;
        public ulong WinAmount;
    }
}
