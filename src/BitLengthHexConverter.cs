/*
 * Formats a data word as hex text at a width set by a bit length, and parses edited text back into
 * a uint, for a two-source WPF multi-binding. Convert reads the bit length from the first source
 * and the data from the second, while ConvertBack returns Binding.DoNothing for the first so only
 * the data source is written.
 */
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System;
using System.Text.RegularExpressions;

public class BitLengthHexConverter : IMultiValueConverter
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        byte bitLength;
        uint data;
        string text = "";
        // If either source is still unset, the result is empty text instead of a failed cast.
        if (value[0] != DependencyProperty.UnsetValue && value[1] != DependencyProperty.UnsetValue)
        {
            bitLength = (byte)value[0];
            data = (uint)value[1];
            // Lengths 4 to 8 all format the low byte. Any other length except 16 and 32, such as
            // 12, leaves the text empty. For example, length 16 with data 0x12345 formats the
            // ushort 0x2345.
            if (bitLength >= 4 && bitLength <= 8)
            {
                text = string.Format(Module.ej<string>(82912788), (byte)data);
            }
            else if (bitLength == 16)
            {
                text = string.Format(Module.eh<string>(988015210), (ushort)data);
            }
            else if (bitLength == 32)
            {
                text = string.Format(Module.ek<string>(-1783983446), data);
            }
        }
        return text;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string text;
        uint result = 0u;
        if (value == null || (string)value == "")
        {
            return new object[]
            {
                Binding.DoNothing,
                result
            };
        }
        // After stripping the characters the pattern matches, only the first eight remain, the
        // most hex digits a uint holds.
        text = Regex.Replace((string)value, Module.ej<string>(1854035242), "");
        if (text.Length > 8)
        {
            text = text.Substring(0, 8);
        }
        try
        {
            // Text that cannot be parsed leaves result at zero.
            result = System.Convert.ToUInt32(text, 16);
        }
        catch
        {
        }
        return new object[]
        {
            Binding.DoNothing,
            result
        };
    }
}
