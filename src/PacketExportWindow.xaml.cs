/*
 * Lets the user tick packet groups in a checkbox list and save them as JSON to a chosen file. Each
 * row's checkbox is reached by walking its generated ListBoxItem's visual tree. The header
 * checkbox and the rows stay in step: clicking the header sets every row, and the header is set
 * only once every row is checked.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using publicType;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// PacketExportWindow.xaml 的交互逻辑
/// </summary>
public partial class PacketExportWindow : Window
{
	/// <summary>
	/// Holds the caller's collection by reference, so index i here matches PacketListBox.Items[i].
	/// </summary>
	private ObservableCollection<PacketGroupL0> groups;

	public PacketExportWindow(ObservableCollection<PacketGroupL0> collection)
	{
		InitializeComponent();
		groups = collection;
		PacketListBox.DataContext = groups;
	}

	private void PacketExportWindow_Closed(object sender, EventArgs e)
	{
		Window owner = Owner;
		if (owner != null)
		{
			owner.Activate();
		}
	}

	/// <summary>
	/// Selecting the focused row keeps the list selection on the row being edited.
	/// </summary>
	private void PacketListBoxItem_GotFocus(object sender, RoutedEventArgs e)
	{
		((ListBoxItem)sender).IsSelected = true;
	}

	private void SelectAllCheckBox_Click(object sender, RoutedEventArgs e)
	{
		if (groups == null)
		{
			return;
		}
		for (int i = 0; i < groups.Count; i++)
		{
			ListBoxItem item = (ListBoxItem)PacketListBox.ItemContainerGenerator.ContainerFromItem(PacketListBox.Items[i]);
			CheckBox checkBox = VisualTreeHelpers.FindDescendant<CheckBox>(item);
			if (checkBox != null)
			{
				checkBox.IsChecked = SelectAllCheckBox.IsChecked;
			}
		}
	}

	private void AllCheckBoxUncheck(object sender, RoutedEventArgs e)
	{
		SelectAllCheckBox.IsChecked = false;
	}

	/// <summary>
	/// Stops at the first row whose checkbox is missing or unchecked, so the header is set only
	/// when all rows are checked. With zero groups the loop is skipped and the header is set.
	/// </summary>
	private void AllCheckBoxChecked(object sender, RoutedEventArgs e)
	{
		if (groups == null)
		{
			return;
		}
		for (int i = 0; i < groups.Count; i++)
		{
			ListBoxItem item = (ListBoxItem)PacketListBox.ItemContainerGenerator.ContainerFromItem(PacketListBox.Items[i]);
			CheckBox checkBox = VisualTreeHelpers.FindDescendant<CheckBox>(item);
			if (checkBox == null)
			{
				return;
			}
			if (checkBox.IsChecked == false)
			{
				return;
			}
		}
		SelectAllCheckBox.IsChecked = true;
	}

	private void SaveButton_Click(object sender, RoutedEventArgs e)
	{
		ObservableCollection<PacketGroupL0> selected = new ObservableCollection<PacketGroupL0>();
		// A checked header exports the whole collection without reading any row.
		if (SelectAllCheckBox.IsChecked == true)
		{
			selected = groups;
		}
		else if (groups != null)
		{
			for (int i = 0; i < groups.Count; i++)
			{
				// Index i addresses both the ListBox items and groups, since the list is
				// bound to this collection.
				ListBoxItem item = (ListBoxItem)PacketListBox.ItemContainerGenerator.ContainerFromItem(PacketListBox.Items[i]);
				CheckBox checkBox = VisualTreeHelpers.FindDescendant<CheckBox>(item);
				if (checkBox != null && checkBox.IsChecked == true)
				{
					selected.Add(groups[i]);
				}
			}
		}
		string json = JsonConvert.SerializeObject(selected);
		SaveFileDialog saveFileDialog = new SaveFileDialog();
		saveFileDialog.FileName = "";
		saveFileDialog.Filter = "";
		// ShowDialog returns a nullable bool. Only true writes the file and closes the window, and
		// cancelling keeps it open.
		if (saveFileDialog.ShowDialog() == true)
		{
			StreamWriter streamWriter = File.CreateText(saveFileDialog.FileName);
			streamWriter.Write(json);
			streamWriter.Flush();
			streamWriter.Close();
			Close();
		}
	}
}
