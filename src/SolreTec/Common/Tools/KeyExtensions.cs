/*
 * Adds a ToKeyString extension on protobuf ByteString that forwards to KeyGenUtils.ToKeyString.
 */
using Google.Protobuf;
using SolreTec.Common.Internal.Client;

namespace SolreTec.Common.Tools
{
    public static class KeyExtensions
    {
        public static string ToKeyString(this ByteString key) => KeyGenUtils.ToKeyString(key);
    }
}
