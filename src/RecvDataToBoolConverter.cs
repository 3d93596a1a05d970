/*
 * Returns a bool for a receive-data conversion type, with the converter parameter choosing which
 * group of types counts as true. Parameter 1 always gives false and 2 always gives true.
 * Parameters 3 to 9 test the bound type against a fixed set. A null value, a null parameter or any
 * other number gives false. The cases match RecvDataToVisibilityConverter one for one.
 */
using System;
using System.Windows;
using System.Windows.Data;

public class RecvDataToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {

        if (value != null && parameter != null)
        {
            var filterIndex = 0;

            // A parameter that does not parse leaves filterIndex at 0, which matches no case and
            // so ends in false.
            int.TryParse(parameter.ToString(), out filterIndex);

            // Unboxing throws if value holds a type other than the conversion enum.
            var convertType = (publicType.RecvDataConvertTypeDef)value;

            switch (filterIndex)
            {
                case 1:
                    return false;

                case 2:
                    return true;

                // Group 3 is Int, UInt, Float, Double, BCD and Fifo. Group 8 is the same list
                // without Fifo, and group 9 is Fifo alone.
                case 3:
                    if (convertType == publicType.RecvDataConvertTypeDef.Int
                        || convertType == publicType.RecvDataConvertTypeDef.UInt
                        || convertType == publicType.RecvDataConvertTypeDef.Float
                        || convertType == publicType.RecvDataConvertTypeDef.Double
                        || convertType == publicType.RecvDataConvertTypeDef.BCD
                        || convertType == publicType.RecvDataConvertTypeDef.Fifo)
                    {
                        return true;
                    }

                    return false;

                // Groups 4 to 7 each test a single type: ByteIndicator, BitIndicator, Hex and Enum
                // in that order.
                case 4:
                    if (convertType == publicType.RecvDataConvertTypeDef.ByteIndicator)
                    {
                        return true;
                    }

                    return false;

                case 5:
                    if (convertType == publicType.RecvDataConvertTypeDef.BitIndicator)
                    {
                        return true;
                    }

                    return false;

                case 6:
                    if (convertType == publicType.RecvDataConvertTypeDef.Hex)
                    {
                        return true;
                    }

                    return false;

                case 7:
                    if (convertType == publicType.RecvDataConvertTypeDef.Enum)
                    {
                        return true;
                    }

                    return false;

                case 8:
                    if (convertType == publicType.RecvDataConvertTypeDef.Int
                        || convertType == publicType.RecvDataConvertTypeDef.UInt
                        || convertType == publicType.RecvDataConvertTypeDef.Float
                        || convertType == publicType.RecvDataConvertTypeDef.Double
                        || convertType == publicType.RecvDataConvertTypeDef.BCD)
                    {
                        return true;
                    }

                    return false;

                case 9:
                    if (convertType == publicType.RecvDataConvertTypeDef.Fifo)
                    {
                        return true;
                    }

                    return false;
            }

        }

        // Reached for null inputs and for any parameter outside 1 to 9.
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        // The conversion is one-way, so UnsetValue leaves the source untouched.
        return DependencyProperty.UnsetValue;
    }
}
