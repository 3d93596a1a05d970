using System;
using System.Windows;

public partial class MessageDialog : Window
{
	private bool ynA_Btn;

	public MessageDialog(string titleStr, string messageStr, bool ynA_Btn = true)
	{
		InitializeComponent();
		this.ynA_Btn = ynA_Btn;
		Title = titleStr;
		messageText.Text = messageStr;
	}

	private void OkButton_Click(object sender, RoutedEventArgs e)
	{
		if (ynA_Btn)
		{
			base.DialogResult = true;
		}
		Close();
	}

	private void CancelButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	/// <summary>
	/// Owner is null when the dialog was shown without one; otherwise the parent window is brought
	/// back to the front.
	/// </summary>
	private void Window_Closed(object sender, EventArgs e)
	{
		Window owner = base.Owner;
		if (owner != null)
		{
			owner.Activate();
		}
	}
}
