/*
 * Assigns 1-based indices to the serialized hammers at Start, in array order, and exposes them
 * read-only; with three hammers they get Index 1, 2 and 3.
 */
using System.Collections.Generic;
using SolreTec.Common;
using SolreTec.Common.Internal.Middleware;
using org.ElvoMex.Core;
using SolreTec.Piggy.Models.Player;
using UnityEngine;

namespace SolreTec.Piggy.Views.Hammers
{
    public class HammersListView : MonoBehaviour
    {
        [SerializeField]
        private HammerView[] _hammers;

        public IReadOnlyList<HammerView> Hammers => _hammers;

        private void Start()
        {
            for (int i = 0; i < _hammers.Length; i++)
            {
                _hammers[i].Index = i + 1;
            }
        }
    }
}
