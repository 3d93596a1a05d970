/*
 * Renames a send packet in place, using the same flow as the group dialog: a preselected name box,
 * OK or Return writing back to the given object, and Cancel discarding.
 */
using System;
using System.Windows;
using System.Windows.Input;

public partial class PacketNameDialog : Window
{
	private publicType.PacketSendL1 packet;

	public PacketNameDialog(publicType.PacketSendL1 packetItem)
	{
		InitializeComponent();
		packet = packetItem;
		packetNameBox.Text = packetItem.PacketName;
		packetNameBox.Focus();
		packetNameBox.SelectAll();
	}

	private void OkButton_Click(object sender, RoutedEventArgs e)
	{
		// Writes straight into the caller's object without validation or a dialog result, so an
		// empty name is kept as is.
		packet.PacketName = packetNameBox.Text;
		Close();
	}

	private void CancelButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private void PacketNameBox_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			// Handled is set after the window has already closed, which keeps the Return press
			// from propagating further.
			OkButton_Click(null, null);
			e.Handled = true;
		}
	}

	private void Window_Closed(object sender, EventArgs e)
	{
		Window owner = Owner;
		if (owner != null)
		{
			// Owner is null when no owner was assigned, so the activation is skipped.
			owner.Activate();
		}
	}
}
