/*
 * Carries an amount scaled down by 100, so 12345 becomes 123.45, together with a currency for
 * SmartFormat.
 */
namespace org.ElvoMex.Core.Translation
{
    public class TextFormatValueCur
    {
        public TextFormatValueCur(long value, string currency)
        {
            Value = value / 100m;
            Currency = currency;
        }

        public decimal Value { get; }

        public string Currency { get; }
    }
}
