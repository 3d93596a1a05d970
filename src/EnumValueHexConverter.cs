/*
 * Formats a uint identifier as hex, picking the pattern by whether its ID type is EXTENDED_ID, and
 * parses edited hex text back into the identifier. It serves a two-source multi-binding whose
 * first source is the ID type.
 */
using System.Windows.Data;
using System.Globalization;
using System;
using System.Text.RegularExpressions;

public class EnumValueHexConverter : IMultiValueConverter
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        publicType.IDTypeDef idTypeDef;
        uint canId;
        // A first value that is not an enum, such as an unset value, gives empty text. Every ID
        // type other than EXTENDED_ID uses the first pattern.
        if (value[0] is Enum)
        {
            idTypeDef = (publicType.IDTypeDef)value[0];
            canId = (uint)value[1];
            if (idTypeDef != publicType.IDTypeDef.EXTENDED_ID)
            {
                return string.Format(Module.eh<string>(741320950), canId);
            }
            return string.Format(Module.ei<string>(1306045397), canId);
        }
        return "";
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string text;
        uint result;
        // After stripping, at most eight characters are kept, and a failed parse gives 0.
        // DoNothing leaves the ID type source unchanged.
        text = Regex.Replace((string)value, Module.eh<string>(-75212287), "");
        if (text.Length > 8)
        {
            text = text.Substring(0, 8);
        }
        try
        {
            result = System.Convert.ToUInt32(text, 16);
        }
        catch
        {
            result = 0u;
        }
        return new object[]
        {
            Binding.DoNothing,
            result
        };
    }
}
