/*
 * Converts between a byte array and its hex text for WPF bindings: Convert renders the bytes as
 * hex pairs and swaps one fixed string for another, and ConvertBack strips a fixed pattern from
 * the text and parses the rest two characters at a time. A null value becomes empty text one way
 * and null the other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;

public class HexBytesConverter : IValueConverter
{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string text = "";
		if (value == null)
		{
			return text;
		}
		// BitConverter.ToString writes each byte as two uppercase hex digits joined by hyphens, so
		// { 0x0A, 0xFF } is "0A-FF" before the replacement runs.
		text = ReplaceText(BytesToHexString((byte[])value), Module.eg<string>(771533157), Module.ek<string>(-1475000499));
		return text;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value == null)
		{
			return null;
		}
		string text = RegexReplace((string)value, Module.ek<string>(967690792), "");
		// An odd count would leave one digit unpaired, so a fixed string is appended before the
		// pairing loop.
		if (GetLength(text) % 2 == 1)
		{
			text = AppendText(text, Module.ei<string>(-300879399));
		}
		object result;
		try
		{
			List<byte> list = new List<byte>();
			for (int i = 0; i < GetLength(text); i += 2)
			{
				string pair = GetSubstring(text, i, 2);
				// Convert.ToByte with base 16 turns "1B" into 27; any pair that is not valid hex
				// throws and lands in the catch below.
				list.Add(ParseHexByte(pair, 16));
			}
			result = list.ToArray();
		}
		catch
		{
			// UnsetValue tells the binding that no value was produced, so the source property is
			// not updated.
			result = DependencyProperty.UnsetValue;
		}
		return result;
	}

	internal static string BytesToHexString(byte[] bytes)
	{
		return BitConverter.ToString(bytes);
	}

	internal static string ReplaceText(string text, string oldValue, string newValue)
	{
		return text.Replace(oldValue, newValue);
	}

	internal static string RegexReplace(string input, string pattern, string replacement)
	{
		return Regex.Replace(input, pattern, replacement);
	}

	internal static int GetLength(string text)
	{
		return text.Length;
	}

	internal static string AppendText(string text, string suffix)
	{
		return text + suffix;
	}

	internal static string GetSubstring(string text, int start, int length)
	{
		return text.Substring(start, length);
	}

	internal static byte ParseHexByte(string text, int fromBase)
	{
		return System.Convert.ToByte(text, fromBase);
	}
}
