/*
 * Expands a byte array into one cell per bit, most significant bit first, for a WPF multi-binding
 * that supplies the bytes, two byte-order flags and newline-separated labels; each cell carries
 * its on state, its label and a byte-boundary marker.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

public class BitCellsConverter : IMultiValueConverter
{
	public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
	{
		string text = "";
		try
		{
			// Unset or non-string label text yields null.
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
		if (value[0] != null)
		{
			byte[] bytes = (byte[])value[0];
			bool hasBigEndian = (bool)value[1];
			bool isBigEndian = (bool)value[2];
			if (hasBigEndian && isBigEndian)
			{
				bytes = bytes.Reverse<byte>().ToArray<byte>();
			}
			string[] labels = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			List<SeparatedTextModel> cells = new List<SeparatedTextModel>();
			for (int i = 0; i < bytes.Length; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					// 128 >> j tests bit 7 down to bit 0, so byte 0x05 shows cells 5 and 7; the
					// label index is i*8+j, and every byte but the last ends with a separator.
					cells.Add(new SeparatedTextModel
					{
						Show = ((bytes[i] & 128 >> j) != 0),
						Separate = (j == 7 && i != bytes.Length - 1),
						Text = ((i * 8 + j < labels.Length) ? labels[i * 8 + j].Trim() : "")
					});
				}
			}
			result = cells;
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
