/*
 * Formats a value of up to 64 bits as hex at a width set by a byte count, and parses edited text
 * back into a ulong. It serves a two-source multi-binding whose first source is the byte count.
 */
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System;
using System.Text.RegularExpressions;

public class UnsignedHexConverter : IMultiValueConverter
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        int byteCount;
        ulong data;
        // Unboxing needs an exact int and ulong, so any other boxed type or an unset value yields
        // empty text.
        try
        {
            byteCount = (int)value[0];
            data = (ulong)value[1];
        }
        catch
        {
            return "";
        }
        if (byteCount == 1)
        {
            return string.Format(Module.ek<string>(-657168994), (byte)data);
        }
        if (byteCount == 2)
        {
            return string.Format(Module.ek<string>(1856285801), (ushort)data);
        }
        if (byteCount == 3)
        {
            // Three bytes keep the low 24 bits, so 0x12345678 masks to 0x345678. Counts other than
            // 1, 2, 3, 4 and 8 give empty text.
            return string.Format(Module.ej<string>(537007805), (uint)(data & 16777215));
        }
        if (byteCount == 4)
        {
            return string.Format(Module.ej<string>(-1736308184), (uint)data);
        }
        if (byteCount == 8)
        {
            return string.Format(Module.ek<string>(-1136308686), data);
        }
        return "";
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        ulong result = 0ul;
        string text = Regex.Replace((string)value, Module.ek<string>(967690792), "");
        text = Regex.Replace(text, Module.eg<string>(-637583369), "");
        if (text.Length > 16)
        {
            // After two strip passes, text that is too long keeps its last sixteen characters, the
            // low-order digits, whereas the other hex converters keep the first eight.
            text = text.Substring(text.Length - 16);
        }
        try
        {
            result = System.Convert.ToUInt64(text, 16);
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
