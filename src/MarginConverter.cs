/*
 * Gives a one-unit border thickness to any non-empty string and zero thickness to null or empty;
 * the binding is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

public class MarginConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null) return new Thickness(0, 0, 0, 0);
        // A value that is not a string throws InvalidCastException here.
        if (IsNonEmpty((string)value, ""))
        {
            return new Thickness(1, 1, 1, 1);
        }

        return new Thickness(0, 0, 0, 0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }

    internal static bool IsNonEmpty(string text, string empty)
    {
        return text != empty;
    }
}
