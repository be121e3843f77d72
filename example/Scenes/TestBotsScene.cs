using SolreTec.TestBots;
using UnityEngine;

namespace Example.Scenes
{
    // The Rocket test bots: the devices of TestBotSettings.json play against the server and log their stats.
    public static class TestBotsScene
    {
        public static void Build()
        {
            new GameObject("TestBots").AddComponent<TestBotMainRocket>();
        }
    }
}
