/*
 * Exposes CommonUtils.Field, CommonUtils.Event and Constants.OnChanged as extension methods, so
 * keys read as place.Field(name) or field.OnChanged().
 */
using org.ElvoMex.Core;

namespace SolreTec
{
    public static class ModelKeyExtensions
    {
        public static string Field(this int index, string name) => CommonUtils.Field(index, name);

        public static string Event(this int index, string name) => CommonUtils.Event(index, name);

        public static string OnChanged(this string field) => Constants.OnChanged(field);
    }
}
