/*
 * Maps STANDARD_ID to index 0 and every other ID type to 1. In the other direction, index 0 maps
 * back to type 0 and any nonzero index to the type numbered 1.
 */
using System.Windows.Data;
using System;

public class TypeDefToIntConverter : IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if ((publicType.IDTypeDef)value != publicType.IDTypeDef.STANDARD_ID)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        int num;
        if ((int)value != 0)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return (publicType.IDTypeDef)num;
    }
}
