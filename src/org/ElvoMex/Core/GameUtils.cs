/*
 * Formats amounts stored in hundredths. With no ValueFormat, 12345 becomes "123.45", followed by a
 * space and the currency when one is given. Otherwise SmartFormat renders the format against Value
 * and Currency.
 */
using org.ElvoMex.Core.Translation;

namespace org.ElvoMex.Core
{
    public static class GameUtils
    {
        public static string FormatValue(long value)
        {
            return FormatValue(value, Settings.Model.GetString("ValueFormat"), Settings.Model.GetString("Currency"));
        }

        public static string FormatValue(long value, string valueFormat, string currency)
        {
            if (string.IsNullOrEmpty(valueFormat))
            {
                var text = (value / 100m).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
                return string.IsNullOrEmpty(currency) ? text : $"{text} {currency}";
            }
            return SmartFormat.Smart.Format(valueFormat, new TextFormatValueCur(value, currency ?? ""));
        }
    }
}
