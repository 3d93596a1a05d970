/*
 * Renames a received packet in place by writing the edited text to its `PacketName` when Save or
 * Enter is used. Cancel or closing the window leaves the name unchanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using publicType;

public partial class PacketNameWindow : Window
{
	private PacketRecvL1 packet;

	public PacketNameWindow(PacketRecvL1 packetToRename)
	{
		InitializeComponent();
		// With a null packet the box starts empty and Save only closes the window.
		if (packetToRename != null)
		{
			packet = packetToRename;
			PacketNameInput.Text = packetToRename.PacketName;
		}
		PacketNameInput.Focus();
		PacketNameInput.SelectAll();
	}

	private void SaveButton_Click(object sender, RoutedEventArgs e)
	{
		if (packet != null)
		{
			packet.PacketName = PacketNameInput.Text;
		}
		Close();
	}

	private void CancelButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private void PacketNameInput_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			// The handler ignores its arguments, so passing nulls is enough.
			SaveButton_Click(null, null);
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
