/*
 * Shows a list row's one-based position, with the binding source being the ListViewItem container
 * itself.
 */
using System.Windows.Data;
using System;
using System.Windows.Controls;

public class ListViewIndexConverter : IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        ListViewItem listViewItem = (ListViewItem)value;
        ListView listView = ItemsControl.ItemsControlFromItemContainer(listViewItem) as ListView;
        // IndexFromContainer gives -1 for a container the list does not hold, which shows as 0.
        // The first row shows 1.
        int num = listView.ItemContainerGenerator.IndexFromContainer(listViewItem) + 1;
        return num.ToString();
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
