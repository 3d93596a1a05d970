/*
 * Converts a field's byte array to an unsigned integer and back, choosing the integer width from
 * the field's CntLimit. Both methods map 1, 2, 3–4 and 8 bytes to 8-, 16-, 32- and 64-bit values.
 * For 5 to 7 bytes, Convert returns 0 and ConvertBack returns the field's existing HexData.
 * Conversion goes through BitConverter, which works in the machine's byte order, and big-endian
 * fields are reversed around it. A 3-byte field is handled as a 32-bit value with a zero high
 * byte.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using publicType;

public class BytesToIntegerConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null) return 0;
        var field = parameter as HexFieldContentL2;
        DataType type = DataType.Byte;
        // Any CntLimit outside 1 to 8, including 0, keeps the default Byte and reads only the
        // first byte.
        switch (field.CntLimit)
        {
            case 1:
                type = DataType.Byte;
                break;
            case 2:
                type = DataType.UInt16;
                break;
            case 3:
            case 4:
                type = DataType.UInt32;
                break;
            case 5:
            case 6:
            case 7:
                return 0;
            case 8:
                type = DataType.UInt64;
                break;
        }

        byte[] bytes;
        if (field.HasBigEndian && field.IsBigEndian)
        {
            // Big-endian data is reversed so that, on a little-endian machine, BitConverter sees
            // the least significant byte first.
            bytes = ((byte[])value).Reverse().ToArray();
        }
        else
        {
            bytes = (byte[])value;
        }

        if (field.CntLimit == 3)
        {
            // BitConverter.ToUInt32 needs four bytes, so a zero byte is appended as the most
            // significant byte: {0x01, 0x02, 0x03} becomes {0x01, 0x02, 0x03, 0x00}, which reads
            // as 0x030201.
            bytes = bytes.Concat(new byte[1]).ToArray();
        }

        ulong result = 0;
        switch (type)
        {
            case DataType.Byte:
                result = bytes[0];
                break;
            case DataType.Int16:
            case DataType.Int32:
            case DataType.Int64:
                return 0;
            case DataType.UInt16:
                result = BytesToUInt16(bytes, 0);
                break;
            case DataType.UInt32:
                result = BytesToUInt32(bytes, 0);
                break;
            case DataType.UInt64:
                result = BytesToUInt64(bytes, 0);
                break;
        }

        // The result is a boxed ulong, while the early exits return a boxed int 0.
        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var field = parameter as HexFieldContentL2;
        // A null edit hands back the field's current bytes, so the source keeps its value.
        if (value == null) return field.HexData;
        // The cast needs a boxed ulong; any other boxed type throws here.
        ulong number = (ulong)value;
        DataType type = DataType.Byte;
        switch (field.CntLimit)
        {
            case 1:
                type = DataType.Byte;
                break;
            case 2:
                type = DataType.UInt16;
                break;
            case 3:
            case 4:
                type = DataType.UInt32;
                break;
            case 5:
            case 6:
            case 7:
                return field.HexData;
            case 8:
                type = DataType.UInt64;
                break;
        }

        byte[] bytes = null;
        switch (type)
        {
            case DataType.Byte:
                // The casts keep only the low bits, so 300 stored in one byte becomes 44. A single
                // byte needs no reordering and returns at once.
                return new byte[] { (byte)number };
            case DataType.Int16:
            case DataType.Int32:
            case DataType.Int64:
                return field.HexData;
            case DataType.UInt16:
                bytes = UInt16ToBytes((ushort)number);
                break;
            case DataType.UInt32:
                bytes = UInt32ToBytes((uint)number);
                break;
            case DataType.UInt64:
                bytes = UInt64ToBytes(number);
                break;
        }

        if (field.CntLimit == 3)
        {
            // GetBytes returned four bytes; keeping the first three drops the high byte, which
            // mirrors the padding in Convert.
            bytes = bytes.Take(3).ToArray();
        }

        if (field.HasBigEndian && field.IsBigEndian)
        {
            return bytes.Reverse().ToArray();
        }

        return bytes;
    }

    internal static ushort BytesToUInt16(byte[] bytes, int startIndex)
    {
        return BitConverter.ToUInt16(bytes, startIndex);
    }

    internal static uint BytesToUInt32(byte[] bytes, int startIndex)
    {
        return BitConverter.ToUInt32(bytes, startIndex);
    }

    internal static ulong BytesToUInt64(byte[] bytes, int startIndex)
    {
        return BitConverter.ToUInt64(bytes, startIndex);
    }

    internal static byte[] UInt16ToBytes(ushort number)
    {
        return BitConverter.GetBytes(number);
    }

    internal static byte[] UInt32ToBytes(uint number)
    {
        return BitConverter.GetBytes(number);
    }

    internal static byte[] UInt64ToBytes(ulong number)
    {
        return BitConverter.GetBytes(number);
    }
}
