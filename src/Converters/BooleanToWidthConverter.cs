    /*
     * Maps a bool to a width in WPF device-independent units for a one-way binding. The converter
     * parameter chooses which pair of widths is used.
     */
    using System;
    using System.Windows.Data;
    
    namespace FakturaMVVM.Converters
    {
        public class BooleanToWidthConverter : IValueConverter
        {
            #region IValueConverter Members
    
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // With "Name", true gives 232 and false 272. The difference, 272 - 232 = 40,
                // equals the width any other parameter returns for true.
                if ((parameter as string) == "Name")
                {
                    // The value must be a bool, because null or another type makes the cast throw.
                    return (bool)value ? 232.0 : 272.0;
                }
                else
                {
                    return (bool)value ? 40.0 : 0.0;
                }
            }
    
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
    
            #endregion
        }
    }
