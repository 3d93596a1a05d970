/*
 * Edits the filter lists held in the main window's State: a standard list, an extended list and an
 * import list. The window takes the three collections once, at construction, and changes them in
 * place, so every Add, Remove or Clear shows through State. State is also the data context for the
 * bindings. Hex text boxes accept only hex digits, whether typed or pasted, and Enter drops focus.
 * Paste builds import rows from clipboard IDs, and Import moves the ticked rows into the list that
 * matches their ID type.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;

public partial class FilterWindow : Window
{
	private MainWindow mainWindow;

	/// <summary>
	/// This is the same collection object as State.StdList, not a copy; the null checks in the
	/// handlers cover a State that holds none.
	/// </summary>
	private NotifyingCollection<publicType.FilterEdit> stdList;

	private NotifyingCollection<publicType.FilterEdit> extList;

	private NotifyingCollection<publicType.FilterEdit> importList;

	public FilterWindow(MainWindow mainWindow)
	{
		InitializeComponent();
		this.mainWindow = mainWindow;
		stdList = this.mainWindow.State.StdList;
		extList = this.mainWindow.State.ExtList;
		importList = this.mainWindow.State.ImportList;
		DataContext = this.mainWindow.State;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void HexTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
	{
		// Typed text with any non-hex character is swallowed by marking the event handled.
		if (!new Regex("^[0-9a-fA-F]+$").IsMatch(e.Text))
		{
			e.Handled = true;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void HexTextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		if (e.Command == ApplicationCommands.Paste)
		{
			string text = Clipboard.GetText();
			// The whole clipboard text must be hex, and an empty clipboard fails the + pattern, so
			// that paste is blocked too.
			if (!new Regex("^[0-9a-fA-F]+$").IsMatch(text))
			{
				e.Handled = true;
			}
		}
	}

	private void HexTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			// Enter clears both logical and keyboard focus, so the text box loses focus and the
			// edit ends.
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
			Keyboard.ClearFocus();
			e.Handled = true;
		}
		else if (e.Key == Key.Space)
		{
			e.Handled = true;
		}
	}

	/// <summary>
	/// Focusing any control inside a row selects that row, so the SelectedIndex used by Duplicate
	/// and Delete names the row being edited.
	/// </summary>
	private void ListViewItem_GotFocus(object sender, RoutedEventArgs e)
	{
		((ListViewItem)sender).IsSelected = true;
	}

	private void Window_Closed(object sender, EventArgs e)
	{
		Window owner = Owner;
		if (owner != null)
		{
			owner.Activate();
		}
	}

	private void AddStdButton_Click(object sender, RoutedEventArgs e)
	{
		if (stdList == null)
		{
			return;
		}
		publicType.FilterEdit newItem = new publicType.FilterEdit();
		newItem.IDType = publicType.IDTypeDef.STANDARD_ID;
		// New rows span up to 2047 (0x7FF), the largest 11-bit value; ID1 keeps whatever
		// FilterEdit sets it to.
		newItem.ID2 = 2047u;
		stdList.Add(newItem);
		StdListView.SelectedItem = newItem;
		StdListView.ScrollIntoView(newItem);
	}

	private void DuplicateStdButton_Click(object sender, RoutedEventArgs e)
	{
		if (stdList == null)
		{
			return;
		}
		int index = StdListView.SelectedIndex;
		if (index == -1)
		{
			return;
		}
		// The JSON round trip builds a separate object from the serialized properties, so editing
		// the copy leaves the original row unchanged.
		publicType.FilterEdit copy = JsonConvert.DeserializeObject<publicType.FilterEdit>(JsonConvert.SerializeObject(stdList[index]));
		stdList.Add(copy);
		StdListView.SelectedItem = copy;
		StdListView.ScrollIntoView(copy);
	}

	private void ClearStdButton_Click(object sender, RoutedEventArgs e)
	{
		if (stdList == null)
		{
			return;
		}
		stdList.Clear();
	}

	private void DeleteStdButton_Click(object sender, RoutedEventArgs e)
	{
		if (stdList == null)
		{
			return;
		}
		int index = StdListView.SelectedIndex;
		if (index == -1)
		{
			return;
		}
		stdList.RemoveAt(index);
		// The selection stays at the same position, which now holds the next row; deleting the
		// last row selects the new last one instead, e.g. deleting index 4 of 5 selects index 3.
		// An emptied list is left with no selection.
		if (index < stdList.Count)
		{
			StdListView.SelectedIndex = index;
			StdListView.ScrollIntoView(StdListView.SelectedItem);
		}
		else if (stdList.Count != 0)
		{
			StdListView.SelectedIndex = stdList.Count - 1;
			StdListView.ScrollIntoView(StdListView.SelectedItem);
		}
	}

	private void AddExtButton_Click(object sender, RoutedEventArgs e)
	{
		if (extList == null)
		{
			return;
		}
		publicType.FilterEdit newItem = new publicType.FilterEdit();
		newItem.IDType = publicType.IDTypeDef.EXTENDED_ID;
		// New rows span up to 536870911 (0x1FFFFFFF), the largest 29-bit value.
		newItem.ID2 = 536870911u;
		extList.Add(newItem);
		ExtListView.SelectedItem = newItem;
		ExtListView.ScrollIntoView(newItem);
	}

	private void DuplicateExtButton_Click(object sender, RoutedEventArgs e)
	{
		if (extList == null)
		{
			return;
		}
		int index = ExtListView.SelectedIndex;
		if (index == -1)
		{
			return;
		}
		publicType.FilterEdit copy = JsonConvert.DeserializeObject<publicType.FilterEdit>(JsonConvert.SerializeObject(extList[index]));
		extList.Add(copy);
		ExtListView.SelectedItem = copy;
		ExtListView.ScrollIntoView(copy);
	}

	private void ClearExtButton_Click(object sender, RoutedEventArgs e)
	{
		if (extList == null)
		{
			return;
		}
		extList.Clear();
	}

	private void DeleteExtButton_Click(object sender, RoutedEventArgs e)
	{
		if (extList == null)
		{
			return;
		}
		int index = ExtListView.SelectedIndex;
		if (index == -1)
		{
			return;
		}
		extList.RemoveAt(index);
		if (index < extList.Count)
		{
			ExtListView.SelectedIndex = index;
			ExtListView.ScrollIntoView(ExtListView.SelectedItem);
		}
		else if (extList.Count != 0)
		{
			ExtListView.SelectedIndex = extList.Count - 1;
			ExtListView.ScrollIntoView(ExtListView.SelectedItem);
		}
	}

	/// <summary>
	/// Takes the IDs in the clipboard text, one per line, into ImportList. The text is cleaned the
	/// way the main window cleans a hex paste; an ID above 0x7FF is an extended one.
	/// </summary>
	private void PasteButton_Click(object sender, RoutedEventArgs e)
	{
		if (importList == null)
		{
			return;
		}
		// Spaces and carriage returns are stripped so each line holds bare hex and Windows line
		// ends split cleanly on '\n'.
		string text = Clipboard.GetText().Replace(" ", "").Replace("\r", "");
		foreach (string line in text.Split('\n'))
		{
			byte[] bytes = Lengths.FromHexString(line);
			// Lines that are empty, not hex or longer than four bytes are skipped.
			if (bytes == null || bytes.Length == 0 || bytes.Length > 4)
			{
				continue;
			}
			uint id = 0u;
			foreach (byte b in bytes)
			{
				// Bytes are joined big-endian: {0x12, 0x34} gives 0x1234 = 4660, which is above
				// 2047 and so extended. Four bytes at most always fit in a uint.
				id = (id << 8) | b;
			}
			publicType.FilterEdit newItem = new publicType.FilterEdit();
			newItem.IDType = id > 2047u ? publicType.IDTypeDef.EXTENDED_ID : publicType.IDTypeDef.STANDARD_ID;
			// The new row covers the pasted ID alone.
			newItem.ID1 = id;
			newItem.ID2 = id;
			importList.Add(newItem);
		}
	}

	/// <summary>
	/// Moves the ticked ImportList items into StdList or ExtList by their IDType.
	/// </summary>
	private void ImportButton_Click(object sender, RoutedEventArgs e)
	{
		if (importList == null || stdList == null || extList == null)
		{
			return;
		}
		// ToList takes a snapshot first, because removing from importList while enumerating the
		// live Where query would break the enumeration. Each moved item keeps its object and its
		// Checked value.
		foreach (publicType.FilterEdit item in importList.Where((publicType.FilterEdit x) => x.Checked).ToList())
		{
			importList.Remove(item);
			// Any item not marked extended goes to the standard list.
			if (item.IDType == publicType.IDTypeDef.EXTENDED_ID)
			{
				extList.Add(item);
			}
			else
			{
				stdList.Add(item);
			}
		}
	}
}
