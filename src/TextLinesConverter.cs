/*
 * Maps each byte of an array to one VisibleTextModel, shown when the byte is nonzero and labelled
 * by the matching line of the label block; the multi-binding supplies the bytes, two byte-order
 * flags and the labels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

public class TextLinesConverter : IMultiValueConverter
{
	public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
	{
		string text = "";
		try
		{
			if (value[3] == DependencyProperty.UnsetValue)
			{
				return null;
			}
			text = (string)value[3];
		}
		catch
		{
			return null;
		}
		object result;
		// Until the bytes and both flags are set, nothing is built.
		if (value[0] is byte[] && value[1] is bool && value[2] is bool)
		{
			byte[] bytes = (byte[])value[0];
			bool hasBigEndian = (bool)value[1];
			bool isBigEndian = (bool)value[2];
			if (hasBigEndian && isBigEndian)
			{
				bytes = bytes.Reverse<byte>().ToArray<byte>();
			}
			// Labels are split on Environment.NewLine; byte i takes line i trimmed, or an empty
			// label past the last line. Bytes 00 03 with labels A and B give A hidden and B shown.
			string[] labels = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			List<VisibleTextModel> items = new List<VisibleTextModel>();
			int i = 0;
			while (i < bytes.Length)
			{
				items.Add(new VisibleTextModel
				{
					Show = (bytes[i] != 0),
					Text = ((i < labels.Length) ? labels[i].Trim() : "")
				});
				i++;
			}
			result = items;
		}
		else
		{
			result = null;
		}
		return result;
	}
	public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
	{
		return new object[]
		{
			Binding.DoNothing,
			Binding.DoNothing
		};
	}
}
