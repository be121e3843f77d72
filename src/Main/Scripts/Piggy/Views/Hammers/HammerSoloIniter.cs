/*
 * Gives a single HammerView the fixed Index 1 at Start, the same index HammersListView gives the
 * first hammer of its array.
 */
using SolreTec.Common;
using SolreTec.Common.Internal.Middleware;
using org.ElvoMex.Core;
using SolreTec.Piggy.Models.Player;
using UnityEngine;

namespace SolreTec.Piggy.Views.Hammers
{
    public class HammerSoloIniter : MonoBehaviour
    {
        [SerializeField]
        private HammerView _hammer;

        private void Start()
        {
            _hammer.Index = 1;
        }
    }
}
