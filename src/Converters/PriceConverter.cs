/*
 * A value converter for price bindings: Convert formats a decimal as text and passes null through,
 * and ConvertBack parses non-empty text back into a decimal. Both formatting and parsing follow
 * the current thread culture.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FakturaMVVM.Converters
{
    /// <summary>
    /// Converts between decimal? prices and their text; empty text gives no price.
    /// </summary>
    [ValueConversion(typeof(string), typeof(decimal?))]
    public class PriceConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Decimal? val = value as Decimal?;

            if (val != null)
            {
                // A boxed decimal arrives here as a value; any other type, or null, becomes null
                // and is returned as null.
                return val.ToString();
            }

            return val;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            string val = value as string;

            if (!string.IsNullOrEmpty(val))
            {
                // Decimal.Parse throws a FormatException for text that is not a number, such as
                // "12a".
                return Decimal.Parse(val);
            }

            return null;
        }
    }
}
