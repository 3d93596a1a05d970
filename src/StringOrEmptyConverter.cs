/*
 * Passes strings through to the view, turning null into empty text and one specific string into a
 * replacement text. Edits are never written back.
 */
using System.Windows;
using System.Windows.Data;
using System;

public class StringOrEmptyConverter : IValueConverter
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
        {
            return "";
        }
        if ((string)value == Module.eg<string>(587597374))
        {
            return Module.ek<string>(-1453394051);
        }
        // A non-null value that is not a string throws at the cast in the comparison above.
        return (string)value;
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
