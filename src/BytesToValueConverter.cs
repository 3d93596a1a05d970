/*
 * Turns a filter byte array into a 64-bit identifier and returns the name of the first signal in a
 * collection whose value, cut to the width picked by a link method code, equals that identifier.
 * The bindings arrive by position: bytes, link method, two endian flags, then the signal
 * collection. It returns an empty string when there are no bytes, no collection, no match or an
 * unsupported code.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

public class BytesToValueConverter : IMultiValueConverter
{
    public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value[0] == null)
        {
            return "";
        }

        var filterArray = (byte[])value[0];

        var linkMethod = (int)value[1];

        var hasBigEndian = (bool)value[2];

        var isBigEndian = (bool)value[3];

        var lstSignal = value[4] as NotifyingCollection<publicType.ValueNameClass>;

        if (lstSignal == null)
        {
            return"";
        }

        // The array is reversed only when both flags are true, so that the byte order can be
        // switched.
        if (hasBigEndian && isBigEndian)
        {
            filterArray = filterArray.Reverse().ToArray();
        }

        if (linkMethod == 3)
        {
            // Code 3 gets an extra zero byte. The array is then padded with eight zero bytes so
            // that ToUInt64 always has eight bytes to read. On a little-endian host, {0x12, 0x34}
            // gives 0x3412.
            filterArray = filterArray.Concat(new byte[1]).ToArray();
        }

        var canId = BitConverter.ToUInt64(filterArray.Concat(new byte[8]).ToArray(), 0);

        foreach (var sig in lstSignal)
        {
            ulong temp = sig.Value;
            // Codes 1, 2 and 4 keep the low 8, 16 and 32 bits, code 3 keeps the low 24 bits and
            // code 8 keeps all 64. Every other code ends the search with an empty string.
            switch (linkMethod)
            {
                case 1:
                    temp = (Byte)temp;
                    break;
                case 2:
                    temp = (UInt16)temp;
                    break;
                case 3:
                    temp = temp & 0xFFFFFF;
                    break;
                case 4:
                    temp = (UInt32)temp;
                    break;
                case 5:
                case 6:
                case 7:
                    return "";
                case 8:
                    break;
                default:
                    return "";
            }

            if (temp == canId)
            {
                return sig.Name;
            }
        }

        return "";
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        return new object[] { Binding.DoNothing, Binding.DoNothing };
    }
}
