/*
 * Converts a field's byte array to and from a packed BCD number, with two decimal digits per byte,
 * for use as a binding value. Convert reads the digits from the field passed as the converter
 * parameter and returns a double. ConvertBack packs a double back into exactly CntLimit bytes.
 * Both directions apply the same byte-order rule, so a value that fits the field round-trips
 * unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using publicType;

public class BcdConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null) return 0;
        // The bytes come from field.HexData, not from value, which is only tested for null.
        var field = parameter as HexFieldContentL2;
        if (field == null) return 0;
        byte[] bytes;
        if (field.HasBigEndian && field.IsBigEndian)
        {
            bytes = field.HexData;
        }
        else
        {
            // When big-endian is not offered or not chosen, the stored bytes hold the least
            // significant digit pair first, so they are reversed to put the most significant pair
            // first.
            bytes = field.HexData.Reverse().ToArray();
        }

        ulong result = 0;
        for (int i = 0; i < bytes.Length; i++)
        {
            byte current = bytes[i];
            // Together with the next step this gives 100 × result + 10 × high + low, which appends
            // two digits. For example, 0x12 then 0x34 gives 12 and then 1234.
            result *= 10;
            byte high = (byte)(current >> 4);
            // A nibble from A to F is not a decimal digit and is read as 9.
            if (high > 9)
            {
                high = 9;
            }

            byte low = (byte)(current & 15);
            if (low > 9)
            {
                low = 9;
            }

            result = 10 * (result + high) + low;
        }

        // Slider.Value takes a double; a boxed ulong would be refused by the binding.
        return (double)result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var field = parameter as HexFieldContentL2;
        if (field == null) return Binding.DoNothing;
        if (value == null) return Binding.DoNothing;
        // The cast needs a boxed double; a negative number is read as 0.
        if ((double)value < 0)
        {
            value = 0;
        }

        ulong number = ObjectToUInt64(value);
        // The largest value is 2 × CntLimit nines, for example 9999 when CntLimit is 2.
        ulong max = (ulong)PowerOf(10, field.CntLimit * 2) - 1;
        if (number > max)
        {
            number = max;
        }

        var bytes = new byte[field.CntLimit];
        for (int i = field.CntLimit - 1; i >= 0; i--)
        {
            byte pair = (byte)(number % 100);
            // The tens digit goes in the high nibble and the units digit in the low nibble, so
            // pair 34 becomes 0x34; 1234 fills the last byte first and gives {0x12, 0x34}.
            bytes[i] = (byte)(pair / 10 << 4 | pair % 10);
            number /= 100;
        }

        // The same rule as Convert: the bytes stay in order only when big-endian is offered and
        // chosen.
        if (!(field.HasBigEndian && field.IsBigEndian))
        {
            bytes = bytes.Reverse().ToArray();
        }

        return bytes;
    }

    internal static ulong ObjectToUInt64(object value)
    {
        return System.Convert.ToUInt64(value);
    }

    internal static double PowerOf(double x, double y)
    {
        return Math.Pow(x, y);
    }
}
