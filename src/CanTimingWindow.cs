/*
 * Shows a modal dialog that edits a private copy of a CAN bit-timing configuration and displays
 * the allowed clock, prescaler, segment and SJW ranges taken from that copy. The caller reads
 * `Config` after `ShowDialog` returns true, so the original object is changed only if the caller
 * copies the edited values back.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;

public partial class CanTimingWindow : Window
{
	public BitTimingConfig Config = new BitTimingConfig();

	public CanTimingWindow(BitTimingConfig config)
	{
		InitializeComponent();
		// The JSON round trip gives a deep copy, so edits bound to the window never touch the
		// caller's object.
		Config = JsonConvert.DeserializeObject<BitTimingConfig>(JsonConvert.SerializeObject(config));
		DataContext = Config;
		// Integer division truncates to whole megahertz, e.g. 80000000 becomes 80, and 79999999
		// becomes 79.
		uint clockMhz = Config.CANFDClk / 1000000;
		ClockLabel.Content = clockMhz + Module.eh<string>(-1862316359);
		PrescalerLabel.Content = Module.ei<string>(-1942563983) + Config.PrescalMin + Module.ej<string>(2124636621) + Config.PrescalMax + Module.eh<string>(-2089686991);
		Seg1Label.Content = Module.ei<string>(-1942563983) + Config.Seg1Min + Module.ei<string>(1472256958) + Config.Seg1Max + Module.ei<string>(-263491477);
		Seg2Label.Content = Module.ek<string>(213599502) + Config.Seg2Min + Module.ej<string>(2124636621) + Config.Seg2Max + Module.ek<string>(-1792085864);
		SjwLabel.Content = Module.eg<string>(831828346) + Config.SjwMin + Module.eg<string>(771533157) + Config.SjwMax + Module.ej<string>(-416250982);
	}

	private void OkButton_Click(object sender, RoutedEventArgs e)
	{
		// Only OK sets a result, so Cancel or the close box leaves `ShowDialog` returning false.
		DialogResult = true;
		Close();
	}

	private void CancelButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private bool ShowMessage(string title, string message)
	{
		MessageDialog dialog = new MessageDialog(title, message, true)
		{
			Owner = this
		};
		// The nullable result counts as confirmation only when it is exactly true.
		return dialog.ShowDialog() == true;
	}

	private void NumberInput_PreviewTextInput(object sender, TextCompositionEventArgs e)
	{
		// Typed text that matches the pattern is rejected by marking the event handled.
		if (new Regex(Module.eg<string>(1297953058)).IsMatch(e.Text))
		{
			e.Handled = true;
		}
	}

	private void NumberInput_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		if (e.Command == ApplicationCommands.Paste)
		{
			string text = Clipboard.GetText();
			// Pastes get the same check as typing, applied to the whole clipboard text.
			if (new Regex(Module.eg<string>(1297953058)).IsMatch(text))
			{
				e.Handled = true;
			}
		}
	}

	private void NumberInput_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			// Enter clears focus from the box and is consumed.
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
			e.Handled = true;
			Keyboard.ClearFocus();
		}
		else if (e.Key == Key.Space)
		{
			e.Handled = true;
		}
	}

	private void Window_Closed(object sender, EventArgs e)
	{
		// Reactivates the owner so focus goes back to the window that opened this one.
		Window owner = Owner;
		if (owner != null)
		{
			owner.Activate();
		}
	}
}
