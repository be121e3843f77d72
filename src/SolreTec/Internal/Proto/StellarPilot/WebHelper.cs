using System;

namespace SolreTec.Internal.Proto.StellarPilot
{
    public static class WebHelper
    {
        public static string GetBaseUrl(string url)
        {
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return "";
            }

            return uri.GetLeftPart(UriPartial.Authority);
        }
    }
}
