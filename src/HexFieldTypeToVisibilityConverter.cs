/*
 * Shows an element only when the bound integer field type equals RecvHexFieldTypeDef.bit3F and
 * collapses it for any other value. The value must be a boxed int, or the cast throws. ConvertBack
 * returns UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;

public class HexFieldTypeToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        int fieldType = (int)value;

        if (fieldType==(int)publicType.RecvHexFieldTypeDef.bit3F)
        {
            return Visibility.Visible;
        }

        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
