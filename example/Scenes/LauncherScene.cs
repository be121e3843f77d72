using SolreTec.Common.Tools;
using SolreTec.RocketGameMobile;
using UnityEngine;

namespace Example.Scenes
{
    // The mobile app's first scene: the app's start and the launcher that moves on to the lobby.
    public static class LauncherScene
    {
        public static void Build()
        {
            new GameObject("Startup").AddComponent<Startup>();
            new GameObject("Launcher").AddComponent<MobileLauncherMain>();
        }
    }
}
