using System;
using System.Linq;
using System.Windows.Data;

namespace FakturaMVVM.Converters
{
    /// <summary>
    /// Passes the values of a MultiBinding on as one object array, e.g. the selected item and the
    /// window for a command that takes both.
    /// </summary>
    public class MultiValueToArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A copy, because the binding may reuse the array it passes in.
            return values.ToArray();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
