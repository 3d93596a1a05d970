using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using NCalc;

/// <summary>
/// Multi-binding converter. value[0] holds the raw bytes, value[1] the conversion type, value[2]
/// the byte count, value[3] and value[4] the reversal flags and value[5] an optional formula. The
/// result is always text with three decimals, or empty.
/// </summary>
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
		byte[] array = (byte[])value[0];
		publicType.RecvDataConvertTypeDef recvDataConvertTypeDef = (publicType.RecvDataConvertTypeDef)value[1];
		int num2 = (int)value[2];
		bool flag = (bool)value[3];
		bool flag2 = (bool)value[4];
		double num = 0.0;
		// Bytes are reversed only when both flags are true. BitConverter reads in the machine's
		// byte order, so reversing here flips the endianness.
		if (flag && flag2)
		{
			array = array.Reverse<byte>().ToArray<byte>();
		}
		DataType br = DataType.SByte;
		switch (recvDataConvertTypeDef)
		{
		case publicType.RecvDataConvertTypeDef.None:
			return "";
		case publicType.RecvDataConvertTypeDef.Int:
			if (num2 == 1)
			{
				br = DataType.SByte;
			}
			else if (num2 == 2)
			{
				br = DataType.Int16;
			}
			else if (num2 == 3)
			{
				// A three-byte value is read as Int32 after it is padded to four bytes below.
				br = DataType.Int32;
			}
			else if (num2 == 4)
			{
				br = DataType.Int32;
			}
			else if (num2 == 8)
			{
				br = DataType.Int64;
			}
			else
			{
				return "";
			}
			break;
		case publicType.RecvDataConvertTypeDef.UInt:
			if (num2 == 1)
			{
				br = DataType.Byte;
			}
			else if (num2 == 2)
			{
				br = DataType.UInt16;
			}
			else if (num2 == 3)
			{
				br = DataType.UInt32;
			}
			else if (num2 == 4)
			{
				br = DataType.UInt32;
			}
			else if (num2 == 8)
			{
				br = DataType.UInt64;
			}
			else
			{
				return "";
			}
			break;
		case publicType.RecvDataConvertTypeDef.Float:
			br = DataType.Float;
			break;
		case publicType.RecvDataConvertTypeDef.Double:
			br = DataType.Double;
			break;
		case publicType.RecvDataConvertTypeDef.BCD:
		{
			// Each byte holds two BCD digits, high nibble first. A nibble above 9 is clamped to 9.
			// Example: 0x12, 0x34 gives 1234.
			for (int i = 0; i < array.Length; i++)
			{
				byte b = array[i];
				num *= 10.0;
				byte b2 = (byte)(b >> 4);
				if (b2 > 9)
				{
					b2 = 9;
				}
				byte b3 = (byte)(b & 15);
				if (b3 > 9)
				{
					b3 = 9;
				}
				// The earlier multiply by ten together with this one shifts the running value two
				// digits per byte.
				num = 10.0 * (num + (double)b2) + (double)b3;
			}
			break;
		}
		default:
			return "";
		}
		if (recvDataConvertTypeDef != publicType.RecvDataConvertTypeDef.BCD)
		{
			// Three bytes are padded to four, with the third byte taken as the most significant
			// one. Unsigned values get a zero byte. Signed values get 0xFF when the top bit is
			// set, so 00 00 80 reads as -8388608.
			if (num2 == 3)
			{
				if (recvDataConvertTypeDef == publicType.RecvDataConvertTypeDef.UInt)
				{
					array = array.Concat(new byte[1]).ToArray<byte>();
				}
				else if (recvDataConvertTypeDef == publicType.RecvDataConvertTypeDef.Int)
				{
					byte[] array3 = new byte[1];
					if ((array[2] & 128) != 0)
					{
						array3[0] = 255;
					}
					array = array.Concat(array3).ToArray<byte>();
				}
			}
			switch (br)
			{
			case DataType.SByte:
				num = (double)((sbyte)array[0]);
				break;
			case DataType.Byte:
				num = (double)array[0];
				break;
			case DataType.Int16:
				num = (double)BitConverter.ToInt16(array, 0);
				break;
			case DataType.UInt16:
				num = (double)BitConverter.ToUInt16(array, 0);
				break;
			case DataType.Int32:
				num = (double)BitConverter.ToInt32(array, 0);
				break;
			case DataType.UInt32:
				num = (double)BitConverter.ToUInt32(array, 0);
				break;
			case DataType.Int64:
				num = (double)BitConverter.ToInt64(array, 0);
				break;
			case DataType.UInt64:
				num = (double)BitConverter.ToUInt64(array, 0);
				break;
			case DataType.Float:
				num = (double)BitConverter.ToSingle(array, 0);
				break;
			case DataType.Double:
				num = BitConverter.ToDouble(array, 0);
				break;
			}
		}
		string text = (string)value[5] ?? "";
		// A missing, blank or whitespace-only formula shows the converted value unchanged.
		if (Regex.Replace(text, "\\s*", "") == "")
		{
			return num.ToString("f3");
		}
		try
		{
			// The formula sees the value as "value". A parse error, a non-numeric result or any
			// exception falls back to the unformatted value.
			NCalc.Expression expression = new NCalc.Expression(text, EvaluateOptions.IgnoreCase);
			expression.Parameters["value"] = num;
			if (expression.HasErrors())
			{
				return num.ToString("f3");
			}
			object obj = expression.Evaluate();
			if (!Lengths.IsNumericType(obj))
			{
				return num.ToString("f3");
			}
			double num3 = System.Convert.ToDouble(obj);
			// An infinite or NaN result is shown as 0.000.
			if (double.IsInfinity(num3) || double.IsNaN(num3))
			{
				num3 = 0.0;
			}
			return num3.ToString("f3");
		}
		catch
		{
			return num.ToString("f3");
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
