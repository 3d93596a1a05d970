/*
 * Shows an element only when the bound object is a RecvContentDataConvertL3 whose SelectItem is
 * not None. It collapses the element for null, for any other object type and for None, so a
 * collapsed element takes no layout space. It uses the same test as SelectItemToBoolConverter.
 */
using System;
using System.Windows;
using System.Windows.Data;

public class SelectItemToVisibilityConverter : IValueConverter
{
    //Visibility
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var converterParam = value as publicType.RecvContentDataConvertL3;

        if (converterParam==null)
        {

            return Visibility.Collapsed;
        }

        if (converterParam.SelectItem == publicType.RecvDataConvertTypeDef.None)
        {
            return Visibility.Collapsed;
        }

        return Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
