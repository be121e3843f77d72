/*
 * Type for the game client's TCP statistics, with no members of its own.
 */
namespace SolreTec.Common.Internal.Client
{
    public class TcpStats
    {
    }
}
