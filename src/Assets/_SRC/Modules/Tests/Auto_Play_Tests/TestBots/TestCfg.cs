/*
 * Shared settings instance whose values are read live from the global model.
 */
namespace SolreTec.TestBots
{
    public static class TestCfg
    {
        public static TestBotSettings Settings { get; } = new TestBotSettings();
    }
}
