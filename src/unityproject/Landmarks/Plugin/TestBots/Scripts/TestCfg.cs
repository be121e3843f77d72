using System.Collections.Generic;
using System.Text.Json;
using org.ElvoMex.Tools;
using static org.ElvoMex.Core.Settings;

namespace SolreTec.TestBots
{
    public static class TestCfg
    {
        public static TestBotSettings Settings { get; } = new TestBotSettings();

        public static void Load(string file)
        {
            using var stream = typeof(TestCfg).Assembly.GetManifestResourceStream(file);
            foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(stream))
            {
                var value = WebUtils.GetParamValue(pair.Key, pair.Value.ToString());
                switch (pair.Value.ValueKind)
                {
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        GlobalModel.Set(pair.Key, bool.Parse(value));
                        break;
                    case JsonValueKind.Number:
                        GlobalModel.Set(pair.Key, int.Parse(value));
                        break;
                    default:
                        GlobalModel.Set(pair.Key, value);
                        break;
                }
            }
        }
    }
}
