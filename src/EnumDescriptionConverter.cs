/*
 * Shows an enum value as the text of its description attribute, or its name if it has none, for a
 * one-way WPF binding. Convert checks that the value is an enum, looks up the description and can
 * wrap it in fixed prefix and suffix strings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

public class EnumDescriptionConverter : IValueConverter
{
    /// <summary>
    /// Reads only the first description attribute on the enum field. A field with none shows its
    /// plain name.
    /// </summary>
    private string GetEnumDescription(System.Enum value)
    {
        // A combined or undefined value has no field of that name, so GetField returns null. The
        // call on it then throws, and Convert's catch turns that into null.
        object[] customAttributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
        if (customAttributes.Length == 0)
        {
            return value.ToString();
        }
        return (customAttributes[0] as DescriptionAttribute).Description;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    object IValueConverter.Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string text;
        object result;
        if (value == null)
        {
            return null;
        }
        if (!value.GetType().IsEnum)
        {
            return null;
        }
        try
        {
            Enum enumValue = (Enum)value;
            text = GetEnumDescription(enumValue);
            // A parameter that converts to 1 wraps the text. A parameter that cannot convert to an
            // int throws, and the result becomes null.
            if (parameter != null && System.Convert.ToInt32(parameter) == 1)
            {
                text = Module.ek<string>(-1699715912) + text + Module.ei<string>(-263491477);
            }
            result = text;
        }
        catch
        {
            result = null;
        }
        return result;
    }

    object IValueConverter.ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return string.Empty;
    }
}
