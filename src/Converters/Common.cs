/*
 * Parses text to a nullable int: null or empty text gives null, and any other text goes to
 * Int32.Parse, which throws on non-numeric input.
 */
using System;

namespace FakturaMVVM.Converters
{
    public class Common
    {
        public static Func<string, int?> Int32Converter = value =>
        {
            if (!string.IsNullOrEmpty(value))
            {
                return Int32.Parse(value);
            }

            return null;
        };
    }
}
