/*
 * Hides the scroll bar when the bound bool is true and shows it when the bool is false.
 */
using System.Windows.Data;
using System.Windows.Controls;
using System;

public class BoolToScrollBarVisibilityConverter : IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if ((bool)value)
        {
            return ScrollBarVisibility.Hidden;
        }
        return ScrollBarVisibility.Visible;
    }

    /// <summary>
    /// Visibility changes are never pushed back to the source.
    /// </summary>
    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
