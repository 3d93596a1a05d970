/*
 * Chooses Visible or Collapsed for a receive-data conversion type, with the converter parameter
 * naming which group of types should be shown. Parameter 1 always collapses and 2 always shows.
 * Parameters 3 to 9 show the element only when the bound type is in that group's set. A null
 * value, a null parameter or any other number collapses the element. Collapsed also frees the
 * element's layout space, unlike Hidden.
 */
using System;
using System.Windows;
using System.Windows.Data;

public class RecvDataToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {

        if (value != null && parameter != null)
        {
            var filterIndex = 0;

            // A parameter that is not a number parses to 0, which matches no case and falls
            // through to Collapsed.
            int.TryParse(parameter.ToString(), out filterIndex);

            // The bound value is unboxed as the conversion enum, and any other boxed type throws
            // here.
            var convertType = (publicType.RecvDataConvertTypeDef)value;

            switch (filterIndex)
            {
                case 1:
                    return Visibility.Collapsed;

                case 2:
                    return Visibility.Visible;

                // Group 3 shows every numeric type plus Fifo. Group 8 drops Fifo from that list,
                // and group 9 shows Fifo alone. For example, Fifo is visible for parameters 2, 3
                // and 9 only.
                case 3:
                    if (convertType == publicType.RecvDataConvertTypeDef.Int
                        || convertType == publicType.RecvDataConvertTypeDef.UInt
                        || convertType == publicType.RecvDataConvertTypeDef.Float
                        || convertType == publicType.RecvDataConvertTypeDef.Double
                        || convertType == publicType.RecvDataConvertTypeDef.BCD
                        || convertType == publicType.RecvDataConvertTypeDef.Fifo)
                    {
                        return Visibility.Visible;
                    }

                    return Visibility.Collapsed;

                // Groups 4 to 7 each show one type: ByteIndicator, BitIndicator, Hex and Enum in
                // that order.
                case 4:
                    if (convertType == publicType.RecvDataConvertTypeDef.ByteIndicator)
                    {
                        return Visibility.Visible;
                    }

                    return Visibility.Collapsed;

                case 5:
                    if (convertType == publicType.RecvDataConvertTypeDef.BitIndicator)
                    {
                        return Visibility.Visible;
                    }

                    return Visibility.Collapsed;

                case 6:
                    if (convertType == publicType.RecvDataConvertTypeDef.Hex)
                    {
                        return Visibility.Visible;
                    }

                    return Visibility.Collapsed;

                case 7:
                    if (convertType == publicType.RecvDataConvertTypeDef.Enum)
                    {
                        return Visibility.Visible;
                    }

                    return Visibility.Collapsed;

                case 8:
                    if (convertType == publicType.RecvDataConvertTypeDef.Int
                        || convertType == publicType.RecvDataConvertTypeDef.UInt
                        || convertType == publicType.RecvDataConvertTypeDef.Float
                        || convertType == publicType.RecvDataConvertTypeDef.Double
                        || convertType == publicType.RecvDataConvertTypeDef.BCD)
                    {
                        return Visibility.Visible;
                    }

                    return Visibility.Collapsed;

                case 9:
                    if (convertType == publicType.RecvDataConvertTypeDef.Fifo)
                    {
                        return Visibility.Visible;
                    }

                    return Visibility.Collapsed;
            }

        }

        // Reached for null inputs and for any parameter outside 1 to 9.
        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        // Returning UnsetValue keeps the binding from writing back to the source.
        return DependencyProperty.UnsetValue;
    }
}
