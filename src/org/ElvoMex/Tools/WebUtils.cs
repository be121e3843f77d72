/*
 * Small helpers for query strings, referrer ids, environment-backed parameters and toggling
 * fullscreen.
 */
using System;
using UnityEngine;

namespace org.ElvoMex.Tools
{
    public static class WebUtils
    {
        public static string ExtractField(string url, string field)
        {
            var query = url?.Split('?', 2);
            if (query == null || query.Length < 2)
            {
                return null;
            }
            foreach (var pair in query[1].Split('&', '#'))
            {
                var parts = pair.Split('=', 2);
                if (parts.Length == 2 && parts[0] == field)
                {
                    return Uri.UnescapeDataString(parts[1]);
                }
            }
            return null;
        }

        public static long ExtractReferrer(string text)
        {
            // Accepts a bare number or a URL with a referrer parameter; anything else, including
            // null, gives 0.
            if (long.TryParse(text, out var referrer) || long.TryParse(ExtractField(text, "referrer"), out referrer))
            {
                return referrer;
            }
            return 0;
        }

        public static string GetParamValue(string name, string defaultValue)
        {
            // An unset variable falls back to defaultValue; a variable set to empty is returned as
            // "".
            return Environment.GetEnvironmentVariable(name) ?? defaultValue;
        }

        public static void ChangeFullscreenMode()
        {
            Screen.fullScreen = !Screen.fullScreen;
        }
    }
}
