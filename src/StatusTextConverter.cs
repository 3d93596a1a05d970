/*
 * WPF multi-binding converter that picks a string from two bound values. If value[0] is true and
 * value[1] is a string, it returns the USB folder path with value[1] appended. If value[1] is not
 * a string, it returns a fixed label. A false flag or any exception yields the Online icon path.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Data;

public class StatusTextConverter : IMultiValueConverter
{
  [MethodImpl(MethodImplOptions.NoInlining)]
  public object Convert(
    object[] value,
    Type targetType,
    object parameter,
    CultureInfo culture)
  {
    object obj;
    try
    {
      // A null or too-short array, or a non-bool first value, throws here and falls to the catch.
      if ((bool) value[0])
      {
        // Using as makes a non-string value, such as an int, count as null.
        string str = value[1] as string;
        if (str == null)
          obj = "软件下载";
        else
          obj = StatusTextConverter.Concat("/dev_upgrade/cloud_dev_icon/USB/", str);
      }
      else
        obj = "/dev_upgrade/cloud_dev_icon/Online/Online_normal.png";
    }
    catch
    {
      obj = "/dev_upgrade/cloud_dev_icon/Online/Online_normal.png";
    }
    return obj;
  }

  public object[] ConvertBack(
    object value,
    Type[] targetType,
    object parameter,
    CultureInfo culture)
  {
    return new object[2]
    {
      Binding.DoNothing,
      Binding.DoNothing
    };
  }

  /// <summary>
  /// For example, "/dev_upgrade/cloud_dev_icon/USB/" plus "a.png" gives
  /// "/dev_upgrade/cloud_dev_icon/USB/a.png".
  /// </summary>
  internal static string Concat(string left, string right) => left + right;
}
