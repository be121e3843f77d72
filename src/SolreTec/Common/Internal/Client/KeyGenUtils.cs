/*
 * Renders a protobuf byte string as lowercase hex, giving an empty string for null.
 */
using System;
using Google.Protobuf;

namespace SolreTec.Common.Internal.Client
{
    public static class KeyGenUtils
    {
        public static string ToKeyString(ByteString key)
        {
            return key == null ? "" : Convert.ToHexStringLower(key.ToByteArray());
        }
    }
}
