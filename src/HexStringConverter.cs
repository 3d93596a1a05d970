/*
 * Shows a field's bytes as a hex string, most significant byte first, and parses an edited hex
 * string back into bytes. Both directions reverse the bytes unless the field, passed as the
 * converter parameter, offers and chooses big-endian, so the text reads as a number in either
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using publicType;

public class HexStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null) return 0;
        var field = parameter as HexFieldContentL2;
        byte[] bytes;
        if (field.HasBigEndian && field.IsBigEndian)
        {
            bytes = (byte[])value;
        }
        else
        {
            // For example, little-endian {0x34, 0x12} is reversed and shows as "1234".
            bytes = ((byte[])value).Reverse().ToArray();
        }

        // BitConverter.ToString writes uppercase pairs joined by dashes, such as "12-34", and the
        // dashes are removed here.
        return ReplaceText(ToHexText(bytes), "-", "");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null) return null;
        var field = parameter as HexFieldContentL2;
        var text = value as string;
        var bytes = new List<byte>();
        try
        {
            // Each pair of characters is one byte, and an empty string gives an empty array.
            for (int i = 0; i < GetLength(text); i += 2)
            {
                var pair = SubstringOf(text, i, 2);
                bytes.Add(ParseByte(pair, 16));
            }
        }
        catch
        {
            // An odd digit count or a non-hex character rejects the edit; UnsetValue leaves the
            // bound source unchanged.
            return DependencyProperty.UnsetValue;
        }

        if (field.HasBigEndian && field.IsBigEndian)
        {
            return bytes.ToArray();
        }

        // The parsed bytes are in display order, so for little-endian fields they are reversed
        // back: "1234" becomes {0x34, 0x12}.
        return bytes.ToArray().Reverse().ToArray();
    }

    internal static string ToHexText(byte[] bytes)
    {
        return BitConverter.ToString(bytes);
    }

    internal static string ReplaceText(string text, string oldValue, string newValue)
    {
        return text.Replace(oldValue, newValue);
    }

    internal static string SubstringOf(string text, int startIndex, int length)
    {
        return text.Substring(startIndex, length);
    }

    internal static byte ParseByte(string text, int fromBase)
    {
        return System.Convert.ToByte(text, fromBase);
    }

    internal static int GetLength(string text)
    {
        return text.Length;
    }
}
