using SolreTec.Common;
using SolreTec.Common.Internal.Middleware;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Extensions;
using SolreTec.Piggy.Models.Player;
using SolreTec.Piggy.Models.RoundData;
using SolreTec.Piggy.Models.Session;
using SolreTec.Piggy.Views.Common;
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
