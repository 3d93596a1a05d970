/*
 * Shows a text log for one received packet. Closing the window clears that packet's LostCheck flag
 * and returns focus to the owner.
 */
using publicType;
using System;
using System.Windows;

/// <summary>
/// PacketLogWindow.xaml 的交互逻辑
/// </summary>
public partial class PacketLogWindow : Window
{
	private PacketRecvL1 packet;

	public PacketLogWindow(PacketRecvL1 data)
	{
		InitializeComponent();
		packet = data;
	}

	private void Window_Loaded(object sender, RoutedEventArgs e)
	{
		AppendLog("");
		AppendLog("");
		AppendLog("");
		DateTime now = DateTime.Now;
		string line = now.ToString("") + "" + now.Millisecond.ToString("") + "";
		line += "";
		AppendLog(line);
	}

	private void Window_Closed(object sender, EventArgs e)
	{
		if (packet != null)
		{
			packet.LostCheck = false;
		}
		Window owner = Owner;
		if (owner != null)
		{
			owner.Activate();
		}
	}

	public void AppendLog(string str)
	{
		// Invoke runs the append on the UI thread and blocks the caller until it has finished
		// scrolling.
		Dispatcher.Invoke(delegate
		{
			TextWindow.AppendText(str + "");
			TextWindow.ScrollToEnd();
		});
	}

	public void SetStatus(string str)
	{
		Dispatcher.Invoke(delegate
		{
			StatusText.Text = str;
		});
	}
}
