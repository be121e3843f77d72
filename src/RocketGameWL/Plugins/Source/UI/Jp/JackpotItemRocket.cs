/*
 * A web-build jackpot item that adds nothing to the shared JackpotItem base.
 */
using RocketGame.UI.Jp;

namespace SolreTec.RocketGameWL.UI.Jp
{
    public class JackpotItemRocketWL : JackpotItem
    {
    }
}
