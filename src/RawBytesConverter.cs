/*
 * Decodes a received byte array into a number and returns it as text with three decimals,
 * optionally passed through a user formula. The multi-binding supplies the bytes, a conversion
 * kind, a byte count, two byte-order flags and the formula. The bytes are reversed only when both
 * flags are true, then read as a fixed-width integer, a float, a double or packed BCD, and finally
 * evaluated with NCalc.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using NCalc;

public class RawBytesConverter : IMultiValueConverter
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value[0] == null)
		{
			return "";
		}
		if (value[1] == DependencyProperty.UnsetValue)
		{
			return "";
		}
		byte[] bytes = (byte[])value[0];
		publicType.RecvDataConvertTypeDef convertType = (publicType.RecvDataConvertTypeDef)value[1];
		int byteCount = (int)value[2];
		bool hasBigEndian = (bool)value[3];
		bool isBigEndian = (bool)value[4];
		double number = 0.0;
		// Reversal happens before any decoding, so the BCD digit order and the three-byte padding
		// below also follow it.
		if (hasBigEndian && isBigEndian)
		{
			bytes = bytes.Reverse<byte>().ToArray<byte>();
		}
		DataType dataType = DataType.SByte;
		switch (convertType)
		{
		case publicType.RecvDataConvertTypeDef.None:
			return "";
		case publicType.RecvDataConvertTypeDef.Int:
			// Int and UInt accept byteCount 1, 2, 3, 4 or 8, and any other count returns an empty
			// string; three bytes are read as 32-bit after padding below.
			if (byteCount == 1)
			{
				dataType = DataType.SByte;
			}
			else if (byteCount == 2)
			{
				dataType = DataType.Int16;
			}
			else if (byteCount == 3)
			{
				dataType = DataType.Int32;
			}
			else if (byteCount == 4)
			{
				dataType = DataType.Int32;
			}
			else if (byteCount == 8)
			{
				dataType = DataType.Int64;
			}
			else
			{
				return "";
			}
			break;
		case publicType.RecvDataConvertTypeDef.UInt:
			if (byteCount == 1)
			{
				dataType = DataType.Byte;
			}
			else if (byteCount == 2)
			{
				dataType = DataType.UInt16;
			}
			else if (byteCount == 3)
			{
				dataType = DataType.UInt32;
			}
			else if (byteCount == 4)
			{
				dataType = DataType.UInt32;
			}
			else if (byteCount == 8)
			{
				dataType = DataType.UInt64;
			}
			else
			{
				return "";
			}
			break;
		// Float and Double ignore byteCount; BitConverter reads 4 or 8 bytes from index 0.
		case publicType.RecvDataConvertTypeDef.Float:
			dataType = DataType.Float;
			break;
		case publicType.RecvDataConvertTypeDef.Double:
			dataType = DataType.Double;
			break;
		case publicType.RecvDataConvertTypeDef.BCD:
		{
			// Packed BCD uses every byte whatever byteCount says, high nibble first, clamping
			// nibbles above 9 to 9. For 0x12 0x34: 0 becomes 12, then 12*10=120 and 10*(120+3)+4 =
			// 1234. An empty array gives 0.
			for (int i = 0; i < bytes.Length; i++)
			{
				byte current = bytes[i];
				number *= 10.0;
				byte high = (byte)(current >> 4);
				if (high > 9)
				{
					high = 9;
				}
				byte low = (byte)(current & 15);
				if (low > 9)
				{
					low = 9;
				}
				number = 10.0 * (number + high) + low;
			}
			break;
		}
		default:
			return "";
		}
		if (convertType != publicType.RecvDataConvertTypeDef.BCD)
		{
			// Three bytes are widened to four by appending a high byte, treating index 2 as most
			// significant: zero for UInt, 0xFF for Int when bit 7 of byte 2 is set. On a
			// little-endian host, bytes 00 00 80 as Int become 00 00 80 FF, read as -8388608.
			if (byteCount == 3)
			{
				if (convertType == publicType.RecvDataConvertTypeDef.UInt)
				{
					bytes = bytes.Concat(new byte[1]).ToArray<byte>();
				}
				else if (convertType == publicType.RecvDataConvertTypeDef.Int)
				{
					byte[] pad = new byte[1];
					if ((bytes[2] & 128) != 0)
					{
						pad[0] = 255;
					}
					bytes = bytes.Concat(pad).ToArray<byte>();
				}
			}
			switch (dataType)
			{
			case DataType.SByte:
				number = (sbyte)bytes[0];
				break;
			case DataType.Byte:
				number = bytes[0];
				break;
			case DataType.Int16:
				number = BitConverter.ToInt16(bytes, 0);
				break;
			case DataType.UInt16:
				number = BitConverter.ToUInt16(bytes, 0);
				break;
			case DataType.Int32:
				number = BitConverter.ToInt32(bytes, 0);
				break;
			case DataType.UInt32:
				number = BitConverter.ToUInt32(bytes, 0);
				break;
			case DataType.Int64:
				number = BitConverter.ToInt64(bytes, 0);
				break;
			case DataType.UInt64:
				number = BitConverter.ToUInt64(bytes, 0);
				break;
			case DataType.Float:
				number = BitConverter.ToSingle(bytes, 0);
				break;
			case DataType.Double:
				number = BitConverter.ToDouble(bytes, 0);
				break;
			}
		}
		string text = (string)value[5] ?? "";
		// A missing, blank or whitespace-only formula shows the converted value unchanged.
		if (Regex.Replace(text, "\\s*", "") == "")
		{
			return number.ToString("f3");
		}
		try
		{
			// The formula sees the value as "value". A parse error, a non-numeric result or any
			// exception falls back to the unformatted value.
			NCalc.Expression expression = new NCalc.Expression(text, EvaluateOptions.IgnoreCase);
			expression.Parameters["value"] = number;
			if (expression.HasErrors())
			{
				return number.ToString("f3");
			}
			object result = expression.Evaluate();
			if (!Lengths.IsNumericType(result))
			{
				return number.ToString("f3");
			}
			// With formula "value / 100" and value 1234 the result is 12.340; infinity or NaN
			// shows as 0.000.
			double evaluated = System.Convert.ToDouble(result);
			if (double.IsInfinity(evaluated) || double.IsNaN(evaluated))
			{
				evaluated = 0.0;
			}
			return evaluated.ToString("f3");
		}
		catch
		{
			return number.ToString("f3");
		}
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
