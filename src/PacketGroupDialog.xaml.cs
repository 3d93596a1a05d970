/*
 * Renames a packet group in place: the name box starts filled and fully selected so typing
 * replaces it, and OK or Return copies the text into the passed object before closing. Cancel
 * leaves the object unchanged.
 */
using System;
using System.Windows;
using System.Windows.Input;

public partial class PacketGroupDialog : Window
{
	private publicType.PacketGroupL0 packetGroup;

	public PacketGroupDialog(publicType.PacketGroupL0 packetItem)
	{
		InitializeComponent();
		packetGroup = packetItem;
		groupNameBox.Text = packetGroup.GroupName;
		groupNameBox.Focus();
		groupNameBox.SelectAll();
	}

	private void OkButton_Click(object sender, RoutedEventArgs e)
	{
		// The text, even if empty, is stored unchecked; no dialog result is set, so callers see
		// the edit only through the shared object.
		packetGroup.GroupName = groupNameBox.Text;
		Close();
	}

	private void CancelButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private void GroupNameBox_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			// The OK handler ignores its arguments, so null is fine; marking the key handled stops
			// Return from reaching other handlers.
			OkButton_Click(null, null);
			e.Handled = true;
		}
	}

	private void Window_Closed(object sender, EventArgs e)
	{
		Window owner = Owner;
		if (owner != null)
		{
			owner.Activate();
		}
	}
}
