/*
 * Looks up translated strings loaded once from an embedded English JSON resource. A missing key
 * returns the key itself. When arguments are given, they fill {0}-style placeholders through
 * string.Format.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace org.ElvoMex.Core.Translation
{
    public static class Text
    {
        private static readonly Dictionary<string, string> _strings = Load();

        public static string Get(string key, params object[] args)
        {
            var text = _strings.TryGetValue(key, out var value) ? value : key;
            return args.Length == 0 ? text : string.Format(text, args);
        }

        private static Dictionary<string, string> Load()
        {
            using var stream = typeof(Text).Assembly.GetManifestResourceStream("org.ElvoMex.Core.Translation.en.json");
            return JsonSerializer.Deserialize<Dictionary<string, string>>(stream);
        }
    }
}
