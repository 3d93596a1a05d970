/*
 * One-way converter that turns a text value into a short label. It takes the first regex match in
 * the text, cuts four characters from near the match's end, uppercases them and places them
 * between two fixed strings. Null, empty or unparseable input shows as empty text, and ConvertBack
 * produces nothing.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;

public class UpperHexSuffixConverter : IValueConverter
{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		object result;
		try
		{
			if (value != null && IsDifferent((string)value, ""))
			{
				string text = GetCaptureValue(MatchRegex(CreateRegex(Module.ej<string>(-177652328), RegexOptions.Singleline), (string)value));
				// The slice starts eight characters before the end of the match and is four long,
				// so a 12-character match gives indices 4 to 7. A match shorter than eight
				// characters, including no match at all, makes Substring throw, which lands in the
				// catch.
				text = ToUpperText(GetSubstring(text, GetLength(text) - 8, 4));
				result = ConcatParts(Module.eg<string>(931180374), text, Module.ek<string>(-1792085864));
			}
			else
			{
				result = "";
			}
		}
		catch
		{
			result = "";
		}
		return result;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Returning UnsetValue means an edit in the target is never written back to the source.
		return DependencyProperty.UnsetValue;
	}

	internal static bool IsDifferent(string first, string second)
	{
		return first != second;
	}

	internal static Regex CreateRegex(string pattern, RegexOptions options)
	{
		return new Regex(pattern, options);
	}

	internal static Match MatchRegex(Regex regex, string input)
	{
		return regex.Match(input);
	}

	internal static string GetCaptureValue(Capture capture)
	{
		return capture.Value;
	}

	internal static int GetLength(string text)
	{
		return text.Length;
	}

	internal static string GetSubstring(string text, int start, int length)
	{
		return text.Substring(start, length);
	}

	internal static string ToUpperText(string text)
	{
		return text.ToUpper();
	}

	internal static string ConcatParts(string first, string second, string third)
	{
		return first + second + third;
	}
}
