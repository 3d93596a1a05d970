/*
 * Maps a bool to 0 or 1 and back. ConvertBack treats only exactly 1 as true, so 2 or -1 become
 * false.
 */
using System.Windows.Data;
using System;

public class BoolToIntConverter : IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (!(bool)value)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return (int)value == 1;
    }
}
