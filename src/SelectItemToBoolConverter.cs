/*
 * Returns true when the bound object is a RecvContentDataConvertL3 whose SelectItem is anything
 * but None. It returns false for null, for any other object type and for None. ConvertBack returns
 * UnsetValue, so the binding stays one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;

public class SelectItemToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var converterParam = value as publicType.RecvContentDataConvertL3;

        if (converterParam == null)
        {
            return false;
        }

        if (converterParam.SelectItem == publicType.RecvDataConvertTypeDef.None)
        {
            return false;
        }

        return true;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
