/*
 * Mobile rocket player fixed to index 1. At start it pushes that index to every IIndexed component
 * below it, inactive ones included, and Bind is registered to start after that.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Utils;
using SolreTec.Common.Tools.Indexing;
using RocketGame.UI.Players;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile
{
    public class RocketPlayerMobile : ARocketPlayer
    {
        public RocketPlayerMobile()
        {
            AddStart(StartRocketPlayerMobile);
            AddStart(Bind);
        }

        private void StartRocketPlayerMobile()
        {
            Index = 1;
            GetComponentsInChildren<IIndexed>(true).ForEach(component => component.Index = Index);
        }

    }
}
