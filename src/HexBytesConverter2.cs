using System;
using System.Linq;
using System.Windows.Data;

// 定义MultiBinding转换器
public class HexBytesConverter2 : IMultiValueConverter
{
    public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value != null)
        {
            byte[] hexData = (byte[])value[0];
            bool hasBigEndian = (bool)value[1];
            bool isBigEndian = (bool)value[2];

            // Kept in order only when big-endian is offered and chosen, the rule HexFieldEditor
            // writes the bits back by; otherwise reversed. Example: {1,2} becomes {2,1}.
            if (!hasBigEndian || !isBigEndian)
            {
                hexData = hexData.Reverse().ToArray();
            }
            return hexData;
        }
        return null;
    }

    // ConvertBack在OneWay绑定中不会被调用
    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return new object[] { Binding.DoNothing, Binding.DoNothing };
    }
}
