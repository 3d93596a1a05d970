/*
 * Converts between the raw byte array of a binary field and the number a WPF binding shows, in
 * both directions. Both converters are IValueConverter implementations. In HexValueConverter, both
 * directions take their settings from a HexFieldContentL2 passed as the binding parameter: its
 * SelectItem and CntLimit choose a numeric type, and HasBigEndian with IsBigEndian choose the byte
 * order. Convert decodes bytes into a double, and ConvertBack encodes a double back into bytes,
 * clamping values that are out of range. ObjectToDoubleConverter is a plain object-to-double
 * bridge that returns 0 when conversion throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using publicType;

/// <summary>
/// Decodes a field's bytes into a double and encodes a double back into bytes, using the field
/// description passed as the converter parameter.
/// </summary>
public class HexValueConverter : IValueConverter
{
    /// <summary>
    /// Picks a numeric type from the control kind and byte count, then fixes the byte order and
    /// pads 3-byte fields to 4. It then reads the value with BitConverter and boxes it as a double.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The binding parameter must be a HexFieldContentL2, because its members are used below
        // without a null check.
        HexFieldContentL2 param = parameter as HexFieldContentL2;

        // This early return and the other early returns below give a boxed int 0, not a double.
        if (value == null) return 0;

        DataType dataType = DataType.SByte;

        // Int and UInt accept only byte counts 1, 2, 3, 4 and 8; any other count returns 0. Float
        // and Double ignore CntLimit here.
        switch (param.CreateControl.SelectItem)
        {
            case CreateControlTypeDef.Int:
                // A 3-byte field maps to Int32 because it is padded to 4 bytes before it is read.
                if (param.CntLimit == 1) dataType = DataType.SByte;
                else if (param.CntLimit == 2) dataType = DataType.Int16;
                else if (param.CntLimit == 3) dataType = DataType.Int32;
                else if (param.CntLimit == 4) dataType = DataType.Int32;
                else if (param.CntLimit == 8) dataType = DataType.Int64;
                else return 0;
                break;
            case CreateControlTypeDef.UInt:
                if (param.CntLimit == 1) dataType = DataType.Byte;
                else if (param.CntLimit == 2) dataType = DataType.UInt16;
                else if (param.CntLimit == 3) dataType = DataType.UInt32;
                else if (param.CntLimit == 4) dataType = DataType.UInt32;
                else if (param.CntLimit == 8) dataType = DataType.UInt64;
                else return 0;
                break;
            case CreateControlTypeDef.Float:
                dataType = DataType.Float;
                break;
            case CreateControlTypeDef.Double:
                dataType = DataType.Double;
                break;
            default:
                return 0;
        }

        byte[] bytes;

        // Reversing turns a big-endian field into the low-byte-first order that BitConverter reads
        // on little-endian hosts. This happens before padding so that the added byte lands at the
        // high end.
        if (param.HasBigEndian && param.IsBigEndian)
        {
            bytes = ((byte[])value).Reverse().ToArray();
        }
        else
        {
            bytes = (byte[])value;
        }

        // A 24-bit value needs a fourth byte for ToInt32 or ToUInt32. Unsigned fields get 0x00 and
        // signed fields get a sign-extension byte.
        if (param.CntLimit == 3)
        {
            if (param.CreateControl.SelectItem == CreateControlTypeDef.UInt)
            {
                bytes = bytes.Concat(new byte[1]).ToArray();
            }
            else if (param.CreateControl.SelectItem == CreateControlTypeDef.Int)
            {
                //24bit需要扩充，最高位的扩充成1，，最低位是0
                byte[] needToAdd = new byte[1];//多了1个8bit,补最高位
                // The pad byte copies the sign bit of the top byte. For example, {0x00,0x00,0x80}
                // becomes {0x00,0x00,0x80,0xFF}, which reads as -8388608, while {0xFF,0xFF,0x7F}
                // gets 0x00 and reads as 8388607.
                if ((bytes[2] & 0x80) != 0)//最高位是什么补什么
                {
                    needToAdd[0] = 0xff;
                }
                bytes = bytes.Concat(needToAdd).ToArray();
            }
        }

        double dest = 0;

        switch (dataType)
        {
            case DataType.SByte:
                // The single byte is reinterpreted as two's complement, so 0xFF gives -1.
                dest = (sbyte)bytes[0];
                break;
            case DataType.Byte:
                dest = bytes[0];
                break;
            case DataType.Int16:
                dest = BitConverter.ToInt16(bytes, 0);
                break;
            case DataType.UInt16:
                dest = BitConverter.ToUInt16(bytes, 0);
                break;
            case DataType.Int32:
                dest = BitConverter.ToInt32(bytes, 0);
                break;
            case DataType.UInt32:
                dest = BitConverter.ToUInt32(bytes, 0);
                break;
            case DataType.Int64:
                dest = BitConverter.ToInt64(bytes, 0);
                break;
            case DataType.UInt64:
                dest = BitConverter.ToUInt64(bytes, 0);
                break;
            case DataType.Float:
                dest = BitConverter.ToSingle(bytes, 0);
                break;
            case DataType.Double:
                dest = BitConverter.ToDouble(bytes, 0);
                break;
            default:
                return 0;
        }

        // Every successful path returns a boxed double, whatever integer or float type was read.
        return dest;
    }

    /// <summary>
    /// Repeats the type selection of Convert, clamps the double to the range of that type, and gets
    /// the bytes. It then cuts 3-byte fields to their low three bytes and reverses them if the
    /// field is big-endian.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        HexFieldContentL2 param = parameter as HexFieldContentL2;

        // With no input value, the existing bytes in HexData are returned unchanged. Unsupported
        // types and byte counts below also return HexData.
        if (value == null) return param.HexData;

        // This is an unboxing cast, so the bound value must be a boxed double. Any other type
        // throws.
        double srcData = (double)value;
        DataType dataType = DataType.SByte;
        byte[] bytes;

        switch (param.CreateControl.SelectItem)
        {
            case CreateControlTypeDef.Int:
                if (param.CntLimit == 1) dataType = DataType.SByte;
                else if (param.CntLimit == 2) dataType = DataType.Int16;
                else if (param.CntLimit == 3) dataType = DataType.Int32;
                else if (param.CntLimit == 4) dataType = DataType.Int32;
                else if (param.CntLimit == 8) dataType = DataType.Int64;
                else return param.HexData;
                break;
            case CreateControlTypeDef.UInt:
                if (param.CntLimit == 1) dataType = DataType.Byte;
                else if (param.CntLimit == 2) dataType = DataType.UInt16;
                else if (param.CntLimit == 3) dataType = DataType.UInt32;
                else if (param.CntLimit == 4) dataType = DataType.UInt32;
                else if (param.CntLimit == 8) dataType = DataType.UInt64;
                else return param.HexData;
                break;
            case CreateControlTypeDef.Float:
                dataType = DataType.Float;
                break;
            case CreateControlTypeDef.Double:
                dataType = DataType.Double;
                break;
            default:
                return param.HexData;
        }

        // Each case clamps before converting because the System.Convert calls throw
        // OverflowException out of range. Values in range are rounded to the nearest integer, with
        // ties going to the even one, so 2.5 becomes 2.
        switch (dataType)
        {
            case DataType.SByte:
                // A value that is too large saturates instead of wrapping: 200 becomes 0x7F (127)
                // and -300 becomes 0x80 (-128).
                if (srcData > 127) { return new byte[] { 0x7F }; }
                if (srcData < -128) { return new byte[] { 0x80 }; }
                // Casting the sbyte to byte keeps its two's-complement bits, so -1 is stored as
                // 0xFF.
                return new byte[] { (byte)DoubleToSByte(srcData) };
            case DataType.Byte:
                if (srcData > 255) return new byte[] { 0xFF };
                if (srcData < 0) return new byte[] { 0 };
                return new byte[] { DoubleToByte(srcData) };
            case DataType.Int16:
                if (srcData > Int16.MaxValue) //数值太大
                {
                    bytes = System.BitConverter.GetBytes(Int16.MaxValue);
                }
                else if (srcData < Int16.MinValue)
                {
                    bytes = System.BitConverter.GetBytes(Int16.MinValue);
                }
                else
                {
                    // BitConverter.GetBytes writes the value low byte first on little-endian
                    // hosts. The big-endian reversal at the end depends on this order.
                    bytes = System.BitConverter.GetBytes(DoubleToInt16(srcData));
                }
                break;
            case DataType.UInt16:
                if (srcData > 65535) //数值太大
                {
                    bytes = System.BitConverter.GetBytes(UInt16.MaxValue);
                }
                else if (srcData < 0)
                {
                    bytes = System.BitConverter.GetBytes(UInt16.MinValue);
                }
                else
                {
                    bytes = System.BitConverter.GetBytes(DoubleToUInt16(srcData));
                }
                break;
            case DataType.Int32:
                // A 3-byte field keeps only 24 bits below, so it is clamped to that range first.
                if (param.CntLimit == 3) srcData = Math.Min(Math.Max(srcData, -0x800000), 0x7FFFFF);
                if (srcData > Int32.MaxValue) //数值太大
                {
                    bytes = Int32ToBytes(Int32.MaxValue);
                }
                else if (srcData < Int32.MinValue)
                {
                    bytes = Int32ToBytes(Int32.MinValue);
                }
                else
                {
                    bytes = Int32ToBytes(DoubleToInt32(srcData));
                }
                break;
            case DataType.UInt32:
                // For an unsigned 3-byte field, 20000000 is capped at 16777215 (0xFFFFFF). Its
                // bytes FF FF FF 00 then lose the zero high byte in the 3-byte trim below.
                // Negative values fall to the UInt32.MinValue branch.
                if (param.CntLimit == 3) srcData = Math.Min(srcData, 0xFFFFFF);
                if (srcData > UInt32.MaxValue) //数值太大
                {
                    bytes = UInt32ToBytes(UInt32.MaxValue);
                }
                else if (srcData < UInt32.MinValue)
                {
                    bytes = UInt32ToBytes(UInt32.MinValue);
                }
                else
                {
                    bytes = UInt32ToBytes(DoubleToUInt32(srcData));
                }
                break;
            case DataType.Int64:
                // Int64.MaxValue converts to the double 2^63, so only values strictly above that
                // are caught here.
                if (srcData > Int64.MaxValue) //数值太大
                {
                    bytes = Int64ToBytes(Int64.MaxValue);
                }
                else if (srcData < Int64.MinValue)
                {
                    bytes = Int64ToBytes(Int64.MinValue);
                }
                else
                {
                    bytes = Int64ToBytes(DoubleToInt64(srcData));
                }
                break;
            case DataType.UInt64:
                if (srcData > UInt64.MaxValue) //数值太大
                {
                    bytes = UInt64ToBytes(UInt64.MaxValue);
                }
                else if (srcData < UInt64.MinValue)
                {
                    bytes = UInt64ToBytes(UInt64.MinValue);
                }
                else
                {
                    bytes = UInt64ToBytes(DoubleToUInt64(srcData));
                }
                break;
            case DataType.Float:
                // Doubles beyond the float range saturate to plus or minus Single.MaxValue instead
                // of becoming infinity.
                if (srcData > Single.MaxValue) //数值太大
                {
                    bytes = SingleToBytes(Single.MaxValue);
                }
                else if (srcData < Single.MinValue)
                {
                    bytes = SingleToBytes(Single.MinValue);
                }
                else
                {
                    bytes = SingleToBytes(DoubleToSingle(srcData));
                }
                break;
            case DataType.Double:
                // A double needs no range check, so it is written directly as 8 bytes.
                bytes = DoubleToBytes(NormalizeDouble(srcData));
                break;
            default:
                return param.HexData;
        }

        //********************3个字节特殊处理****************
        if (param.CntLimit == 3)
        {
            // The trim applies whenever CntLimit is 3 and keeps the three low-order bytes. For
            // example, -1 becomes FF FF FF FF and then FF FF FF. Trimming happens before reversal,
            // so the dropped byte is always the high one.
            bytes = bytes.Take(3).ToArray();
        }

        // The reversal matches the one in Convert, so a value converted back and forth keeps its
        // byte order.
        if (param.HasBigEndian && param.IsBigEndian)
        {
            return bytes.Reverse().ToArray();
        }

        return bytes;
    }

    /// <summary>
    /// These are thin wrappers over System.Convert and BitConverter. The System.Convert ones round
    /// to even and throw OverflowException for values out of range, which is why ConvertBack checks
    /// ranges before calling them.
    /// </summary>
    internal static sbyte DoubleToSByte(double value) => System.Convert.ToSByte(value);
    internal static byte DoubleToByte(double value) => System.Convert.ToByte(value);
    internal static byte[] Int16ToBytes(short value) => BitConverter.GetBytes(value);
    internal static short DoubleToInt16(double value) => System.Convert.ToInt16(value);
    internal static byte[] UInt16ToBytes(ushort value) => BitConverter.GetBytes(value);
    internal static ushort DoubleToUInt16(double value) => System.Convert.ToUInt16(value);
    internal static byte[] Int32ToBytes(int value) => BitConverter.GetBytes(value);
    internal static int DoubleToInt32(double value) => System.Convert.ToInt32(value);
    internal static byte[] UInt32ToBytes(uint value) => BitConverter.GetBytes(value);
    internal static uint DoubleToUInt32(double value) => System.Convert.ToUInt32(value);
    internal static byte[] Int64ToBytes(long value) => BitConverter.GetBytes(value);
    internal static long DoubleToInt64(double value) => System.Convert.ToInt64(value);
    internal static byte[] UInt64ToBytes(ulong value) => BitConverter.GetBytes(value);
    internal static ulong DoubleToUInt64(double value) => System.Convert.ToUInt64(value);
    internal static byte[] SingleToBytes(float value) => BitConverter.GetBytes(value);
    internal static float DoubleToSingle(double value) => System.Convert.ToSingle(value);
    internal static double NormalizeDouble(double value) => System.Convert.ToDouble(value);
    internal static byte[] DoubleToBytes(double value) => BitConverter.GetBytes(value);
    /// <summary>
    /// These read helpers decode a value starting at startIndex, in the host byte order that
    /// BitConverter uses.
    /// </summary>
    internal static short ReadInt16(byte[] bytes, int startIndex) => BitConverter.ToInt16(bytes, startIndex);
    internal static ushort ReadUInt16(byte[] bytes, int startIndex) => BitConverter.ToUInt16(bytes, startIndex);
    internal static int ReadInt32(byte[] bytes, int startIndex) => BitConverter.ToInt32(bytes, startIndex);
    internal static uint ReadUInt32(byte[] bytes, int startIndex) => BitConverter.ToUInt32(bytes, startIndex);
    internal static long ReadInt64(byte[] bytes, int startIndex) => BitConverter.ToInt64(bytes, startIndex);
    internal static ulong ReadUInt64(byte[] bytes, int startIndex) => BitConverter.ToUInt64(bytes, startIndex);
    internal static float ReadSingle(byte[] bytes, int startIndex) => BitConverter.ToSingle(bytes, startIndex);
    internal static double ReadDouble(byte[] bytes, int startIndex) => BitConverter.ToDouble(bytes, startIndex);
}

/// <summary>
/// Passes any convertible object to the view as a double and turns the edited double back into its
/// text form.
/// </summary>
public class ObjectToDoubleConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try
        {
            return ObjectToDouble(value);
        }
        catch //如果转化失败
        {
            // Any failed conversion, such as text that is not a number, shows 0 instead of
            // throwing into the binding.
            return 0;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value must be a boxed double. ToString formats it with the current thread culture,
        // not with the culture argument.
        return ((double)value).ToString();
    }

    internal static double ObjectToDouble(object value) => System.Convert.ToDouble(value);
}
