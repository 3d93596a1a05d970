/*
 * Shows a titled message with OK and Cancel, where OK reports a true dialog result only when built
 * as a confirmation; closing hands focus back to the owner window.
 */
using System;
using System.Windows;

public partial class MessageDialog : Window
{
	private bool isConfirm;

	public MessageDialog(string titleStr, string messageStr, bool isConfirm = true)
	{
		InitializeComponent();
		this.isConfirm = isConfirm;
		Title = titleStr;
		messageText.Text = messageStr;
	}

	private void OkButton_Click(object sender, RoutedEventArgs e)
	{
		// With isConfirm false, OK just closes, so the caller gets no true result, exactly as with
		// Cancel.
		if (isConfirm)
		{
			DialogResult = true;
		}
		Close();
	}

	private void CancelButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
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
