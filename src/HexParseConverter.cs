/*
 * Shows a single value through a fixed format string and reads text back as one byte. ConvertBack
 * strips two fixed patterns, keeps at most the last two characters and parses them as hex, falling
 * back to 0 when parsing fails.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;

public class HexParseConverter : IValueConverter
{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string text = "";
		if (value != null)
		{
			// The format string comes from Module, and value is its only argument.
			text = FormatText(Module.eh<string>(-1216026925), value);
		}
		return text;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		byte num = 0;
		string text = RegexReplace((string)value, Module.ek<string>(967690792), "");
		text = RegexReplace(text, Module.ek<string>(-135895535), "");
		if (GetLength(text) > 2)
		{
			// Only the final two characters count, so "1F3A" is cut to "3A", which parses to 58.
			text = GetSubstringFrom(text, GetLength(text) - 2);
		}
		try
		{
			// An empty or non-hex remainder throws here, and the empty catch leaves num at 0.
			num = ParseHexByte(text, 16);
		}
		catch
		{
		}
		// Returned as a byte, the type of the switch On/Off values it is bound to; a binding
		// refuses a value of another type.
		return num;
	}

	internal static string FormatText(string format, object arg)
	{
		return string.Format(format, arg);
	}

	internal static string RegexReplace(string input, string pattern, string replacement)
	{
		return Regex.Replace(input, pattern, replacement);
	}

	internal static int GetLength(string text)
	{
		return text.Length;
	}

	internal static string GetSubstringFrom(string text, int start)
	{
		return text.Substring(start);
	}

	internal static byte ParseHexByte(string text, int fromBase)
	{
		return System.Convert.ToByte(text, fromBase);
	}
}
