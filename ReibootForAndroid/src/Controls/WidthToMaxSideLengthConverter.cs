/*
 * One-way WPF value converter that raises a double length to a minimum of 20 and passes larger
 * values through.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace ReibootForAndroid.Controls
{
    class WidthToMaxSideLengthConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double len = (double)value;
                // A value of 20 or less becomes 20: 12.5 gives 20, while 35 stays 35. Any input
                // that is not a double, including null or a boxed int, yields null.
                if (len <= 20)
                {
                    return 20d;
                }
                else
                {
                    return len;
                }
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Always throws, so the converter can only be used in one-way bindings.
            throw new NotSupportedException();
        }

        #endregion
    }
}
