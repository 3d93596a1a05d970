/*
 * WPF converter that maps a bool to a new solid brush: true gives the opaque color 24,68,247 and
 * false gives opaque black. Values that cannot be cast to bool, such as null, also fall back to
 * black, and converting back is ignored.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

public class BoolToBrushConverter : IValueConverter
{
  public object Convert(
    object value,
    Type targetType,
    object parameter,
    CultureInfo culture)
  {
    object obj;
    try
    {
      if ((bool) value)
        obj = BoolToBrushConverter.CreateBrush(Color.FromArgb(byte.MaxValue, 24, 68, 247));
      else
        obj = BoolToBrushConverter.CreateBrush(Color.FromArgb(byte.MaxValue, 0, 0, 0));
    }
    catch
    {
      obj = BoolToBrushConverter.CreateBrush(Color.FromArgb(byte.MaxValue, 0, 0, 0));
    }
    return obj;
  }

  public object ConvertBack(
    object value,
    Type targetType,
    object parameter,
    CultureInfo culture)
  {
    // Returning Binding.DoNothing leaves the source property unchanged.
    return Binding.DoNothing;
  }

  internal static SolidColorBrush CreateBrush(Color color) => new SolidColorBrush(color);
}
