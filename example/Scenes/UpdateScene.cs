using SolreTec.RocketGameMobile._SRC.MobileSystem;
using UnityEngine;

namespace Example.Scenes
{
    // Shown when the server finds the client too old: a button that opens the store page.
    public static class UpdateScene
    {
        public static void Build()
        {
            new GameObject("UpdateBtn").AddComponent<MobileUpdateButton>();
        }
    }
}
