/*
 * Two WPF value converters turn bound data into a Visibility. The first maps a boolean, and its
 * parameter chooses inversion and whether hidden elements are Hidden or Collapsed. The second
 * shows an element only when the bound value's text matches one of a set of pipe-separated
 * options.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ReibootForAndroid.Converter
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool counts as true, so the element stays visible in the
            // default mode. That includes null and a bool? with no value.
            bool boolValue = true;
            if (value is bool)
            {
                boolValue = (bool)value;
            }
            else if (value is bool?)
            {
                bool? nullable = (bool?)value;
                if (nullable.HasValue)
                {
                    boolValue = nullable.Value;
                }
            }

            Visibility retVal = Visibility.Visible;
            // The parameter picks the mode, and a missing or unknown parameter falls to the
            // default, where false collapses. For example, false with "Hidden" gives Hidden, and
            // true with "Inverse" gives Collapsed.
            switch (parameter as string)
            {
                case "Inverse":
                    if (boolValue)
                    {
                        retVal = Visibility.Collapsed;
                    }
                    break;

                case "Hidden":
                    if (!boolValue)
                    {
                        retVal = Visibility.Hidden;
                    }
                    break;
                case "InverseAndHidden":
                case "HiddenAndInverse":
                    if (boolValue)
                    {
                        retVal = Visibility.Hidden;
                    }
                    break;
                default:
                    if (!boolValue)
                    {
                        retVal = Visibility.Collapsed;
                    }
                    break;
            }

            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility vis = Visibility.Visible;
            // A value that is not a Visibility is read as Visible.
            if (value is Visibility)
            {
                vis = (Visibility)value;
            }

            bool retVal = true;
            string mode = parameter as string;
            // The inverse modes give false only for Visible. All other modes, "Hidden" included,
            // give true only for Visible, so both Hidden and Collapsed map back to false there.
            if (mode == "Inverse" || mode == "InverseAndHidden" || mode == "HiddenAndInverse")
            {
                if (vis == Visibility.Visible)
                {
                    retVal = false;
                }
            }
            else if (vis != Visibility.Visible)
            {
                retVal = false;
            }

            return retVal;
        }
    }


    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = value != null ? value.ToString() : null;
            var parm = parameter != null ? parameter.ToString() : null;

            var isBlankValue = string.IsNullOrEmpty(val); // Value is blank
            var isBlankParm = string.IsNullOrEmpty(parm); // Parameter is blank

            // A blank value is visible only when the parameter is blank too.
            if (isBlankValue)
            {
                if (isBlankParm) return Visibility.Visible; // Both are blank

                return Visibility.Collapsed; // Parameter contains some value
            }

            // Options are compared by exact, case-sensitive equality: value "B" with parameter
            // "A|B" is Visible, while "b" is Collapsed. A non-blank value with a blank parameter
            // always collapses, because the option list is empty.
            var options = isBlankParm ? new List<string>() : parm.Split('|').ToList();

            if (options.Contains(val)) return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way, and any input converts back to null.
            return null;
        }
    }
}
