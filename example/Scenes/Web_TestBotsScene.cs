using SolreTec.RocketGameWL;
using UnityEngine;

namespace Example.Scenes
{
    // The Rocket test bots of the web build: the same devices over the web protocol.
    public static class Web_TestBotsScene
    {
        public static void Build()
        {
            new GameObject("TestBots").AddComponent<TestBotMainRocketWeb>();
        }
    }
}
