    /*
     * Turns a bool into a bullet icon path for a WPF binding. True gives the green bullet and
     * false the white one, and conversion runs one way only.
     */
    using System;
    using System.Windows.Data;
    
    namespace FakturaMVVM.Converters
    {
        public class BoolToIconConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is bool)
                {
                    bool boolValue = (bool)value;
    
                    if (boolValue)
                    {
                        return "/Icons/bullet-green.png";
                    }
                    return "/Icons/bullet-white.png";
                }
    
                // Any value that is not a bool, null included, shows the same green icon as true.
                return "/Icons/bullet-green.png";
            }
    
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
