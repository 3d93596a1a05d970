/*
 * Lets the user edit a packet's list of hex fields, and each field's value-name table, in a WPF
 * window. The constructor binds the field list to the packet's hexFieldContent and builds one add
 * button per entry in fieldTemplates. Add and copy insert new fields so the list stays in
 * ascending FieldWeight order, and the move buttons refuse swaps that would break that order.
 * Selecting a field binds the detail controls to it and loads a JSON copy of its value-name table
 * into valueNames. Edits to that copy reach the field only when OnApplyEnumClick writes it back.
 * IsWinShow on the packet is true while the window is open and false once it starts closing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using publicType;

public partial class FieldEditorWindow : Window
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public FieldEditorWindow(ref PacketSendL1 packetSend)
	{
		this.packet = packetSend;
		this.InitializeComponent();
		// Field initializers run before this body, so fieldTemplates is already filled when the
		// loop below reads it.
		this.FieldListView.DataContext = this.packet.hexFieldContent;
		this.PacketCheckBox.DataContext = this.packet;
		// Cleared again in OnWindowClosing.
		this.packet.IsWinShow = true;
		foreach (FieldTemplate template in this.fieldTemplates)
		{
			Button button = new Button();
			button.Content = template.Label;
			if (template.ToolTip != "")
			{
				button.ToolTip = template.ToolTip;
			}
			button.Style = this.Resources["CreateControlButton"] as Style;
			// The Tag carries the field type to OnAddFieldClick, which casts it back to
			// HexFieldTypeDef.
			button.Tag = template.FieldType;
			this.FieldButtonPanel.Children.Add(button);
			button.Click += new RoutedEventHandler(this.OnAddFieldClick);
		}
		// Kept hidden until OnFieldSelectionChanged sees a selected field.
		this.DetailPanel.Visibility = Visibility.Collapsed;
	}

	private void OnWindowClosing(object sender, CancelEventArgs e)
	{
		this.packet.IsWinShow = false;
	}

	private void OnWindowClosed(object sender, EventArgs e)
	{
		Window owner = this.Owner;
		if (owner != null)
		{
			owner.Activate();
		}
	}

	private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			// Taking focus off the box on Enter commits TextBox bindings that update on LostFocus,
			// which is the WPF default for Text.
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
			Keyboard.ClearFocus();
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnAddFieldClick(object sender, RoutedEventArgs e)
	{
		HexFieldTypeDef fieldType = (HexFieldTypeDef)(sender as Button).Tag;
		HexFieldContentL2 field = new HexFieldContentL2();
		field.HexType = fieldType;
		// For a one-only type, an existing field of the same type blocks the add and shows a
		// message instead.
		if (field.IsOnlyOne)
		{
			foreach (HexFieldContentL2 existing in this.packet.hexFieldContent)
			{
				if (existing.HexType == fieldType)
				{
					this.ShowMessage(field.FieldName + " 타입인 값은 단 하나만 존재 가능합니다.");
					return;
				}
			}
		}
		bool append = true;
		// Inserts before the first field with a strictly greater weight, so equal weights go after
		// existing ones. For weights [1,3,5], a new weight-3 field lands at index 2, ahead of the
		// 5; with no greater weight it is appended.
		for (int i = 0; i < this.packet.hexFieldContent.Count; i++)
		{
			HexFieldContentL2 current = this.packet.hexFieldContent[i];
			if (field.FieldWeight < current.FieldWeight)
			{
				append = false;
				this.packet.hexFieldContent.Insert(i, field);
				break;
			}
		}
		if (append)
		{
			this.packet.hexFieldContent.Add(field);
		}
		this.FieldListView.Items.Refresh();
		this.FieldListView.SelectedItem = field;
		this.FieldListView.ScrollIntoView(field);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnCopyFieldClick(object sender, RoutedEventArgs e)
	{
		int index = this.FieldListView.SelectedIndex;
		if (index == -1)
		{
			this.ShowMessage("아이템을 선택해 주십시오.");
			return;
		}
		// A JSON round trip gives an independent copy, so later edits to the copy leave the
		// original untouched.
		HexFieldContentL2 copy = JsonConvert.DeserializeObject<HexFieldContentL2>(JsonConvert.SerializeObject(this.packet.hexFieldContent[index]));
		// The original field is still in the list, so this loop always finds a match for a
		// one-only type, and such a field is never copied.
		if (copy.IsOnlyOne)
		{
			foreach (HexFieldContentL2 existing in this.packet.hexFieldContent)
			{
				if (existing.HexType == copy.HexType)
				{
					this.ShowMessage(copy.FieldName + " 타입인 값은 단 하나만 존재 가능합니다.");
					return;
				}
			}
		}
		// Same weight-ordered insertion as in OnAddFieldClick.
		bool append = true;
		for (int i = 0; i < this.packet.hexFieldContent.Count; i++)
		{
			HexFieldContentL2 current = this.packet.hexFieldContent[i];
			if (copy.FieldWeight < current.FieldWeight)
			{
				append = false;
				this.packet.hexFieldContent.Insert(i, copy);
				break;
			}
		}
		if (append)
		{
			this.packet.hexFieldContent.Add(copy);
		}
		this.FieldListView.Items.Refresh();
		this.FieldListView.SelectedItem = copy;
		this.FieldListView.ScrollIntoView(copy);
	}

	private void OnRemoveFieldClick(object sender, RoutedEventArgs e)
	{
		if (this.FieldListView.SelectedIndex == -1)
		{
			return;
		}
		// Removes without a message when nothing is selected, unlike the other list actions.
		this.packet.hexFieldContent.RemoveAt(this.FieldListView.SelectedIndex);
		this.FieldListView.Items.Refresh();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnMoveFieldUpClick(object sender, RoutedEventArgs e)
	{
		if (this.FieldListView.SelectedIndex == -1)
		{
			this.ShowMessage("아이템을 선택해 주십시오.");
			return;
		}
		if (this.FieldListView.SelectedIndex == 0)
		{
			this.ShowMessage("이미 최상단 아이템입니다.");
			return;
		}
		int index = this.FieldListView.SelectedIndex;
		// With the list in ascending weight order, a move only goes ahead when the field's weight
		// is not greater than the one above it, in practice when both weights are equal. Otherwise
		// the method shows a message and returns without moving.
		if (this.packet.hexFieldContent[index].FieldWeight > this.packet.hexFieldContent[index - 1].FieldWeight)
		{
			string fieldName = this.packet.hexFieldContent[index].FieldName;
			string neighbourName = this.packet.hexFieldContent[index - 1].FieldName;
			this.ShowMessage(fieldName + "을 " + neighbourName + " 위로 이동시켰습니다.");
			return;
		}
		// The item is captured before Move so it can be reselected after the refresh.
		HexFieldContentL2 field = this.packet.hexFieldContent[index];
		this.packet.hexFieldContent.Move(index, index - 1);
		this.FieldListView.Items.Refresh();
		this.FieldListView.SelectedItem = field;
		this.FieldListView.ScrollIntoView(field);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnMoveFieldDownClick(object sender, RoutedEventArgs e)
	{
		if (this.FieldListView.SelectedIndex == -1)
		{
			this.ShowMessage("아이템을 선택해 주십시오.");
			return;
		}
		if (this.FieldListView.SelectedIndex == this.FieldListView.Items.Count - 1)
		{
			this.ShowMessage("이미 제일 하단 아이템입니다.");
			return;
		}
		int index = this.FieldListView.SelectedIndex;
		// Mirror of OnMoveFieldUpClick: a move only goes ahead when the field's weight is not less
		// than the one below it.
		if (this.packet.hexFieldContent[index].FieldWeight < this.packet.hexFieldContent[index + 1].FieldWeight)
		{
			string fieldName = this.packet.hexFieldContent[index].FieldName;
			string neighbourName = this.packet.hexFieldContent[index + 1].FieldName;
			this.ShowMessage(fieldName + "을 " + neighbourName + " 아래로 이동시켰습니다.");
			return;
		}
		HexFieldContentL2 field = this.packet.hexFieldContent[index];
		this.packet.hexFieldContent.Move(index, index + 1);
		this.FieldListView.Items.Refresh();
		this.FieldListView.SelectedItem = field;
		this.FieldListView.ScrollIntoView(field);
	}

	private void OnFieldSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// A null selection, for example after the selected field is removed, hides the details and
		// unbinds every detail control.
		if (this.FieldListView.SelectedItem == null)
		{
			this.DetailPanel.Visibility = Visibility.Collapsed;
			this.ShowFieldDetails(null);
			return;
		}
		this.DetailPanel.Visibility = Visibility.Visible;
		HexFieldContentL2 field = (HexFieldContentL2)this.FieldListView.SelectedItem;
		this.ShowFieldDetails(field);
	}

	private void ShowFieldDetails(HexFieldContentL2 field)
	{
		this.DetailGrid.DataContext = field;
		this.LengthComboBox.DataContext = field;
		this.ValuePanel.DataContext = field;
		this.ControlTypeComboBox.DataContext = field;
		this.ControlNameGrid.DataContext = field;
		this.NameTextBox.DataContext = field;
		if (field == null)
		{
			// A null valueNames makes every enum button handler return early.
			this.valueNames = null;
		}
		else if (field.CreateControl == null)
		{
			this.valueNames = null;
		}
		else
		{
			// A JSON copy of VNEnum, so edits in the enum list stay staged until OnApplyEnumClick.
			// A null VNEnum serializes to null and deserializes to null, which the next check
			// replaces with an empty list.
			this.valueNames = JsonConvert.DeserializeObject<NotifyingCollection<ValueNameClass>>(JsonConvert.SerializeObject(field.CreateControl.VNEnum));
			if (this.valueNames == null)
			{
				this.valueNames = new NotifyingCollection<ValueNameClass>();
			}
		}
		this.EnumListView.DataContext = this.valueNames;
		this.SliderGrid.DataContext = field;
		this.SliderMaxTextBox.DataContext = field;
		this.SliderMinTextBox.DataContext = field;
		this.SliderTickTextBox.DataContext = field;
		this.EndianPanel.DataContext = field;
		this.BigEndianCheckBox.DataContext = field;
		this.SwitchGrid.DataContext = field;
	}

	public void ShowMessage(string message)
	{
		// Dispatcher.Invoke lets callers on other threads show a message through the UI thread.
		Dispatcher.Invoke(delegate
		{
			if (this.MessageBanner != null)
			{
				this.MessageBanner.PlayLabelAnimation(message, 2000u, 2u, 0u, false, "");
			}
		});
	}

	/// <summary>
	/// GotFocus bubbles from child controls, so focusing a text box inside a row also selects that
	/// row.
	/// </summary>
	private void OnListViewItemGotFocus(object sender, RoutedEventArgs e)
	{
		((ListViewItem)sender).IsSelected = true;
	}

	private void OnListBoxItemGotFocus(object sender, RoutedEventArgs e)
	{
		((ListBoxItem)sender).IsSelected = true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnNumberTextInput(object sender, TextCompositionEventArgs e)
	{
		// In this non-verbatim string, \b is the backspace character. Input passes if it starts
		// with a letter or digit, or contains a backspace; anything else is marked handled and
		// never reaches the box.
		if (!new Regex("^[0-9a-zA-Z]|\b").IsMatch(e.Text))
		{
			e.Handled = true;
		}
	}

	private void OnNumberPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		// Blocks every paste into number boxes, so the text-input filter above cannot be bypassed
		// through the clipboard.
		if (e.Command == ApplicationCommands.Paste)
		{
			e.Handled = true;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnHexTextInput(object sender, TextCompositionEventArgs e)
	{
		// Checks only that typed text starts with a hex digit.
		if (!new Regex("^[0-9a-fA-F]{1,2}").IsMatch(e.Text))
		{
			e.Handled = true;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnHexPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		if (e.Command == ApplicationCommands.Paste)
		{
			string input = Clipboard.GetText();
			// The whole clipboard text must be hex digits. An empty clipboard fails the +
			// quantifier, so that paste is blocked too.
			if (!new Regex("^[0-9a-fA-F]+$").IsMatch(input))
			{
				e.Handled = true;
			}
		}
	}

	private void OnEditTextBoxKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
			Keyboard.ClearFocus();
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnMoveEnumUpClick(object sender, RoutedEventArgs e)
	{
		// valueNames is null when no field, or a field without CreateControl, is selected.
		if (this.valueNames == null)
		{
			return;
		}
		if (this.EnumListView.SelectedIndex == -1)
		{
			this.ShowMessage("아이템을 선택해 주십시오.");
			return;
		}
		if (this.EnumListView.SelectedIndex == 0)
		{
			this.ShowMessage("이미 최상단 아이템입니다.");
			return;
		}
		int index = this.EnumListView.SelectedIndex;
		ValueNameClass item = this.valueNames[index];
		// Reorders only the staged copy; the field's VNEnum changes on apply.
		this.valueNames.Move(index, index - 1);
		this.EnumListView.Items.Refresh();
		this.EnumListView.SelectedItem = item;
		this.EnumListView.ScrollIntoView(item);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnMoveEnumDownClick(object sender, RoutedEventArgs e)
	{
		if (this.valueNames == null)
		{
			return;
		}
		if (this.EnumListView.SelectedIndex == -1)
		{
			this.ShowMessage("아이템을 선택해 주십시오.");
			return;
		}
		if (this.EnumListView.SelectedIndex == this.EnumListView.Items.Count - 1)
		{
			this.ShowMessage("이미 제일 하단 아이템입니다.");
			return;
		}
		int index = this.EnumListView.SelectedIndex;
		ValueNameClass item = this.valueNames[index];
		this.valueNames.Move(index, index + 1);
		this.EnumListView.Items.Refresh();
		this.EnumListView.SelectedItem = item;
		this.EnumListView.ScrollIntoView(item);
	}

	private void OnAddEnumClick(object sender, RoutedEventArgs e)
	{
		if (this.valueNames == null)
		{
			return;
		}
		ulong value = 0UL;
		if (this.valueNames.Count != 0)
		{
			// The next value is taken from the last entry, not the largest one. For values [5,2]
			// the new entry gets 3; for an empty list it gets 0.
			value = this.valueNames.Last<ValueNameClass>().Value + 1UL;
		}
		ValueNameClass valueNameClass = new ValueNameClass();
		valueNameClass.Value = value;
		this.valueNames.Add(valueNameClass);
		this.EnumListView.SelectedItem = valueNameClass;
		this.EnumListView.ScrollIntoView(valueNameClass);
	}

	private void OnClearEnumClick(object sender, RoutedEventArgs e)
	{
		if (this.valueNames != null)
		{
			this.valueNames.Clear();
		}
	}

	private void OnRemoveEnumClick(object sender, RoutedEventArgs e)
	{
		if (this.valueNames == null)
		{
			return;
		}
		// After a removal, the same index stays selected if an item still sits there; otherwise
		// the new last item is selected. Once the list is empty, that index is -1 and nothing is
		// selected.
		int index = this.EnumListView.SelectedIndex;
		if (index == -1)
		{
			return;
		}
		if (this.valueNames.Count == 0)
		{
			return;
		}
		this.valueNames.RemoveAt(index);
		if (index < this.valueNames.Count)
		{
			this.EnumListView.SelectedIndex = index;
			this.EnumListView.ScrollIntoView(this.EnumListView.SelectedItem);
		}
		else
		{
			this.EnumListView.SelectedIndex = this.valueNames.Count - 1;
			this.EnumListView.ScrollIntoView(this.EnumListView.SelectedItem);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnApplyEnumClick(object sender, RoutedEventArgs e)
	{
		if (this.valueNames == null)
		{
			return;
		}
		// Groups entries by Value; any group with more than one entry means a repeated value, and
		// the apply is refused.
		if (this.valueNames.GroupBy((ValueNameClass c) => c.Value).Any((IGrouping<ulong, ValueNameClass> c) => c.Count<ValueNameClass>() > 1))
		{
			Lengths.ShowConfirm("실시간 로그", "VALUENAME에 열거형을 추가할 수 없습니다.\r\n이미 존재되어 있거나, 이름이 누락된 값이 존재합니다.", this);
			return;
		}
		// Empty or null names are refused with the same dialog.
		if (this.valueNames.Any((ValueNameClass c) => string.IsNullOrEmpty(c.Name)))
		{
			Lengths.ShowConfirm("실시간 로그", "VALUENAME에 열거형을 추가할 수 없습니다.\r\n이미 존재되어 있거나, 이름이 누락된 값이 존재합니다.", this);
			return;
		}
		// Writes back to whichever field is currently selected, the same field that
		// ShowFieldDetails loaded valueNames from.
		HexFieldContentL2 field = this.FieldListView.SelectedItem as HexFieldContentL2;
		if (field == null)
		{
			return;
		}
		if (field.CreateControl == null)
		{
			return;
		}
		// Stored as a fresh JSON copy, so further edits in the list stay apart from VNEnum until
		// the next apply.
		field.CreateControl.VNEnum = JsonConvert.DeserializeObject<NotifyingCollection<ValueNameClass>>(JsonConvert.SerializeObject(this.valueNames));
		this.ShowMessage("VALUENAME 열거형 값이 할당되었습니다.");
	}

	private PacketSendL1 packet;

	/// <summary>
	/// Starts empty and is replaced or set to null by ShowFieldDetails on each selection change.
	/// </summary>
	private NotifyingCollection<ValueNameClass> valueNames = new NotifyingCollection<ValueNameClass>();

	/// <summary>
	/// Button order in FieldButtonPanel follows the order of this array.
	/// </summary>
	private FieldTemplate[] fieldTemplates = new FieldTemplate[]
	{
		new FieldTemplate("비고정 길이", "사용자 고정값 필드 (위치 = 상관없음)", HexFieldTypeDef.Nummber),
		new FieldTemplate("1바이트", "사용자 고정값 필드 (위치 = 상관없음)", HexFieldTypeDef.CustomByte1),
		new FieldTemplate("2바이트", "사용자 고정값 필드 (위치 = 상관없음)", HexFieldTypeDef.CustomByte2),
		new FieldTemplate("3바이트", "사용자 고정값 필드 (위치 = 상관없음)", HexFieldTypeDef.CustomByte3),
		new FieldTemplate("4바이트", "사용자 고정값 필드 (위치 = 상관없음)", HexFieldTypeDef.CustomByte4),
		new FieldTemplate("8바이트", "사용자 고정값 필드 (위치 = 상관없음)", HexFieldTypeDef.CustomByte8),
		new FieldTemplate("배열", "사용자 고정값 필드 (위치 = 상관없음)", HexFieldTypeDef.CustomArray)
	};

	/// <summary>
	/// Describes one add-field button: label, tooltip text, and the field type passed through the
	/// button's Tag. An empty ToolTip means the button gets no tooltip.
	/// </summary>
	public struct FieldTemplate
	{
		public FieldTemplate(string label, string toolTip, HexFieldTypeDef fieldType)
		{
			this.Label = label;
			this.ToolTip = toolTip;
			this.FieldType = fieldType;
		}

		public string Label;

		public string ToolTip;

		public HexFieldTypeDef FieldType;
	}
}
