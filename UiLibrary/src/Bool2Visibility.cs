/*
 * Converts a bool binding value into a Visibility for one-way WPF bindings. The converter
 * parameter names a ParameterState member, which decides whether true shows or hides the element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace UiLibrary
{
    [ValueConversion(typeof(bool), typeof(Visibility))] //giving this class info on the source and target types
    public class Bool2Visibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool bValue = true;
                // A target other than Visibility, or a value that is not a bool, yields null
                // rather than a Visibility.
                if (targetType != typeof(Visibility))
                {
                    return null;
                }
                if (value.GetType() != typeof(bool))
                {
                    return null;
                }

                // The parameter must name a ParameterState member. FORWARD keeps the value and any
                // other member inverts it, so true becomes Collapsed. A null or unknown name
                // throws here.
                if ((ParameterState)Enum.Parse(typeof(ParameterState), (string)parameter) == ParameterState.FORWARD)
                {
                    bValue = (bool)value;
                }
                else
                {
                    bValue = !(bool)value;
                }
                return (bValue) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {

            }
            // Reached only after an exception, such as a null value or parameter, so any failure
            // leaves the element visible.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            return null;
        }

    }

}
