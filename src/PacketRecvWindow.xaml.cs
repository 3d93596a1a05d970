/*
 * Lets the user edit a packet's receive layout and the conversion settings of each field in it.
 * The field list is bound straight to the packet's hexFieldContent, so adding, duplicating,
 * deleting and moving fields change the packet at once, and the list is kept in ascending
 * FieldWeight order. Selecting a field binds the detail editors to it and builds separate working
 * copies of its value-name list and curve-channel list through a JSON round trip. Those copies
 * reach the field's DataConvert only when their Apply handler passes validation. IsWinShow on the
 * packet is true from construction until the window starts closing.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Module;
using publicType;

public partial class PacketRecvWindow : Window
{
    /// <summary>
    /// The packet being edited; it is set once in the constructor and every handler reads or
    /// changes it.
    /// </summary>
    private PacketRecvL1 packetRecv;

    /// <summary>
    /// Working copies that ShowFieldDetails replaces on each selection change: null when no field
    /// with a DataConvert is selected, otherwise copies detached from the field until Apply writes
    /// them back.
    /// </summary>
    private NotifyingCollection<ValueNameClass> valueNames = new NotifyingCollection<ValueNameClass>();
    private NotifyingCollection<CurveChannelInfo> fifos = new NotifyingCollection<CurveChannelInfo>();

    /// <summary>
    /// One entry per button in ButtonPanel, shown in array order; each button's Tag carries the
    /// TypeKey that HexAdd_Click reads back.
    /// </summary>
    private FieldSpec[] fieldSpecs = new FieldSpec[]
    {
        new FieldSpec(ek<string>(773226793), eg<string>(-2073063010), RecvHexFieldTypeDef.Nummber),
        new FieldSpec(eh<string>(-2030286794), eh<string>(-285240030), RecvHexFieldTypeDef.CustomByte1),
        new FieldSpec(eg<string>(705989988), ei<string>(101657345), RecvHexFieldTypeDef.CustomByte2),
        new FieldSpec(eh<string>(-1651151932), eh<string>(1609297596), RecvHexFieldTypeDef.CustomByte3),
        new FieldSpec(ek<string>(948785150), ek<string>(-845152252), RecvHexFieldTypeDef.CustomByte4),
        new FieldSpec(eg<string>(-1834203233), ej<string>(612185347), RecvHexFieldTypeDef.CustomByte8),
        new FieldSpec(ej<string>(-1319328454), eh<string>(-1485454865), RecvHexFieldTypeDef.CustomArray),
        new FieldSpec(ek<string>(-159123660), ei<string>(654339823), RecvHexFieldTypeDef.CustomArrayAny),
    };

    /// <summary>
    /// Builds one add button per FieldSpec, then binds the field list to the packet's live
    /// collection and the window to the packet itself.
    /// </summary>
    public PacketRecvWindow(PacketRecvL1 packet)
    {
        InitializeComponent();

        packetRecv = packet;
        packetRecv.IsWinShow = true;

        //add hex field button
        foreach (var item in fieldSpecs)
        {
            var btn = new Button();
            btn.Content = item.Caption;
            // An empty description leaves the button without a tooltip.
            if (item.Description != "")
                btn.ToolTip = item.Description;
            btn.Tag = item.TypeKey;
            btn.Click += HexAdd_Click;

            // The style comes from this window's resources by key; if the lookup fails, the as
            // cast yields null and the button keeps the default look.
            btn.Style = this.Resources[eh<string>(2051242707)] as Style;

            ButtonPanel.Children.Add(btn);
        }

        FieldList.DataContext = packetRecv.hexFieldContent;
        this.DataContext = packetRecv;
        // The edit panel stays hidden until FieldList_SelectionChanged sees a selected field.
        FieldEditPanel.Visibility = Visibility.Collapsed;
    }
    /// <summary>
    /// Clears the flag that the constructor set, so the packet no longer reports an open window.
    /// </summary>
    void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        packetRecv.IsWinShow = false;
    }

    /// <summary>
    /// Brings the owner window back to the front after this one has closed; a window without an
    /// owner skips this.
    /// </summary>
    private void Window_Closed(object sender, EventArgs e)
    {
        Window owner = this.Owner;
        if (owner != null)
        {
            owner.Activate();
        }
    }

    private void Expression_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        // Only the Return key is acted on; every other key reaches the TextBox as usual.
        if (e.Key == Key.Return)
        {
            TextBox txt = sender as TextBox;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(txt), null);//需要先清除焦点后才能加载绑定
            Keyboard.ClearFocus();
        }
    }

    /// <summary>
    /// Same Return handling as Expression_KeyDown, wired to the name boxes.
    /// </summary>
    private void NameBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            TextBox txt = sender as TextBox;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(txt), null);
            Keyboard.ClearFocus();
        }
    }

    #region HEX字段

    //Add HEX field
    private void HexAdd_Click(object sender, RoutedEventArgs e)
    {
        // The Tag was set in the constructor to the spec's RecvHexFieldTypeDef, so this cast
        // unboxes it.
        RecvHexFieldTypeDef hextype = (RecvHexFieldTypeDef)(sender as Button).Tag;

        RecvHexFieldContentL2 item = new RecvHexFieldContentL2();
        item.HexType = hextype;

        // Types flagged IsOnlyOne may appear once: if any entry already has this type, a message
        // is shown and nothing is added.
        if (item.IsOnlyOne)
            foreach (var existing in packetRecv.hexFieldContent)
            {
                if (existing.HexType == hextype)
                {
                    ShowMessage(item.FieldName + eh<string>(2114052956));
                    return;
                }
            }

        bool append = true;
        for (int i = 0; i < packetRecv.hexFieldContent.Count; i++)
        {
            var current = packetRecv.hexFieldContent[i];
            // The new field goes before the first entry whose weight is strictly greater, so the
            // weights stay ascending. With weights 1, 3, 5 and a new weight of 3, it is inserted
            // at index 2. If no entry is heavier, it is appended.
            if (item.FieldWeight < current.FieldWeight)
            {
                packetRecv.hexFieldContent.Insert(i, item);
                append = false;
                break;
            }
        }
        if (append) packetRecv.hexFieldContent.Add(item);
        // After the insert, the list is refreshed and the new field is selected, which opens its
        // editor through FieldList_SelectionChanged.
        FieldList.Items.Refresh();
        FieldList.SelectedItem = item;
        FieldList.ScrollIntoView(item);
        return;
    }

    //Add
    private void HexAppend_Click(object sender, RoutedEventArgs e)
    {
        // Duplicates the selected field. The copy is a serialize-then-deserialize round trip, so
        // it shares no objects with the source entry. With no selection, a message is shown
        // instead.
        int index = FieldList.SelectedIndex;
        if (index == -1)
        {
            ShowMessage(ek<string>(1935151723));
            return;
        }

        //clone
        var item = JsonConvert.DeserializeObject<RecvHexFieldContentL2>(JsonConvert.SerializeObject(packetRecv.hexFieldContent[index]));

        //check same type
        if (item.IsOnlyOne)
        {
            foreach (var existing in packetRecv.hexFieldContent)
            {
                if (existing.HexType == item.HexType)
                {
                    ShowMessage(item.FieldName + eg<string>(-68809983));
                    return;
                }
            }
        }

        // The copy keeps the source's weight, so it lands after every entry of equal weight: with
        // weights 1, 3, 3, 5 and a copy of weight 3, it goes in at index 3.
        bool append = true;
        for (int i = 0; i < packetRecv.hexFieldContent.Count; i++)
        {
            var current = packetRecv.hexFieldContent[i];
            if (item.FieldWeight < current.FieldWeight)
            {
                packetRecv.hexFieldContent.Insert(i, item);
                append = false;
                break;
            }
        }
        if (append) packetRecv.hexFieldContent.Add(item);
        FieldList.Items.Refresh();
        FieldList.SelectedItem = item;
        FieldList.ScrollIntoView(item);
    }

    //Del
    private void HexDel_Click(object sender, RoutedEventArgs e)
    {
        // The row's own "-" button takes focus when clicked, and ListViewItem_GotFocus selects
        // that row. SelectedIndex therefore names the row whose button was pressed; with no row
        // selected nothing is removed.
        if (FieldList.SelectedIndex == -1)
        {
            return;
        }
        // SelectedIndex matches the collection index because the list shows hexFieldContent
        // directly, in order.
        packetRecv.hexFieldContent.RemoveAt(FieldList.SelectedIndex);
        FieldList.Items.Refresh();
    }

    //Move Up
    private void HexUp_Click(object sender, RoutedEventArgs e)
    {
        if (FieldList.SelectedIndex == -1)
        {
            ShowMessage(ek<string>(1618066358));
            return;
        }
        // The top row cannot move up; a message is shown instead.
        if (FieldList.SelectedIndex == 0)
        {
            ShowMessage(ei<string>(1282095168));
            return;
        }

        var index = FieldList.SelectedIndex;
        var field = packetRecv.hexFieldContent[index];
        // Moving past a lighter neighbour would break the ascending weight order, so the move is
        // refused. With weights 1, 3 and index 1 selected, 3 > 1 is refused, while two equal
        // weights may swap.
        if (packetRecv.hexFieldContent[index].FieldWeight > packetRecv.hexFieldContent[index - 1].FieldWeight)
        {
            var fieldName = packetRecv.hexFieldContent[index].FieldName;
            var neighbourName = packetRecv.hexFieldContent[index - 1].FieldName;
            ShowMessage(fieldName + eg<string>(1564398047) + neighbourName + ei<string>(-61926082));
            return;
        }
        // The moved field is captured before Move so it can be reselected afterwards, since the
        // refresh may drop the selection.
        packetRecv.hexFieldContent.Move(index, index - 1);
        FieldList.Items.Refresh();
        FieldList.SelectedItem = field;
        FieldList.ScrollIntoView(field);
    }

    //Move Down
    private void HexDown_Click(object sender, RoutedEventArgs e)
    {
        if (FieldList.SelectedIndex == -1)
        {
            ShowMessage(eg<string>(1442832002));
            return;
        }
        // The bottom row cannot move down.
        if (FieldList.SelectedIndex == FieldList.Items.Count - 1)
        {
            ShowMessage(eg<string>(-1222100695));
            return;
        }

        var index = FieldList.SelectedIndex;
        var field = packetRecv.hexFieldContent[index];
        // Mirror of the check in HexUp_Click: with weights 2, 2, 5 and index 1 selected, 2 < 5
        // blocks the move, while the equal pair at indices 0 and 1 may swap.
        if (packetRecv.hexFieldContent[index].FieldWeight < packetRecv.hexFieldContent[index + 1].FieldWeight)
        {
            var fieldName = packetRecv.hexFieldContent[index].FieldName;
            var neighbourName = packetRecv.hexFieldContent[index + 1].FieldName;
            ShowMessage(fieldName + ej<string>(1036171575) + neighbourName + ej<string>(-666779835));
            return;
        }
        packetRecv.hexFieldContent.Move(index, index + 1);
        FieldList.Items.Refresh();
        FieldList.SelectedItem = field;
        FieldList.ScrollIntoView(field);
    }

    /// <summary>
    /// Each selection change shows or hides the editor and rebinds it, which also throws away any
    /// unapplied edits to the previous field's value and channel lists.
    /// </summary>
    private void FieldList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (FieldList.SelectedItem == null)
        {
            //select nothing
            ShowFieldDetails(null);
            FieldEditPanel.Visibility = Visibility.Collapsed;
            return;
        }

        //select something
        FieldEditPanel.Visibility = Visibility.Visible;
        RecvHexFieldContentL2 item = (RecvHexFieldContentL2)FieldList.SelectedItem;
        ShowFieldDetails(item);

    }

    /// <summary>
    /// Points every detail control at the item, or at null to clear them, then rebuilds the two
    /// working lists. Nothing is written to the item here; only the Apply handlers do that.
    /// </summary>
    private void ShowFieldDetails(RecvHexFieldContentL2 item)
    {
        FieldDetailGrid.DataContext = item;
        LengthCombo.DataContext = item;
        FieldNameBox.DataContext = item;
        ConvertPanel.DataContext = item;
        CurveCheck.DataContext = item;
        CurveByChannelCheck.DataContext = item;
        FieldWeightPanel.DataContext = item;
        ValueTypeCombo.DataContext = item;
        ValueGrid.DataContext = item;
        ValueNameBox.DataContext = item;

        if (item != null && item.DataConvert != null)
        {
            // Serializing a null VNEnum gives the JSON text null, which deserializes back to null,
            // so the next check swaps in an empty list that can still be edited.
            valueNames = JsonConvert.DeserializeObject<NotifyingCollection<ValueNameClass>>(JsonConvert.SerializeObject(item.DataConvert.VNEnum));
            if (valueNames == null)
                valueNames = new NotifyingCollection<ValueNameClass>();

            fifos = JsonConvert.DeserializeObject<NotifyingCollection<CurveChannelInfo>>(JsonConvert.SerializeObject(item.DataConvert.FifoList));
            if (fifos == null)
                fifos = new NotifyingCollection<CurveChannelInfo>();
        }
        else
        {
            // With no selection or no DataConvert, both lists are null, so the add, clear, move,
            // delete and apply handlers return without doing anything.
            valueNames = null;
            fifos = null;
        }

        ValueList.DataContext = valueNames;
        FifoList.DataContext = fifos;
    }

    /// <summary>
    /// Dispatcher.Invoke runs the banner update on the window's UI thread and waits for it, so this
    /// can be called from any thread.
    /// </summary>
    public void ShowMessage(string msg)
    {
        void act()
        {
            // The banner is looked up when act runs; if it is null, the message is dropped.
            if (MessageBanner != null)
            {
                MessageBanner.PlayLabelAnimation(msg, 2000u, 2u, 0u, false, "");
            }
        }
        this.Dispatcher.Invoke(act);
    }
    #endregion
    #region 表达式变量

    //var value add 
    private void ValueAdd_Click(object sender, RoutedEventArgs e)
    {
        if (valueNames == null)
        {
            return;
        }

        var item = new ValueNameClass();
        // Each new entry takes the next value after the last one: an empty list starts at 0, and a
        // last value of 7 gives 8. The entry is built with an empty name, which ValueApply_Click
        // will refuse until a name is filled in.
        item.Value = valueNames.Count == 0 ? 0ul : valueNames.Last().Value + 1ul;
        valueNames.Add(item);

        ValueList.SelectedItem = item;
        ValueList.ScrollIntoView(item);
    }

    //var value clear
    private void ValueClear_Click(object sender, RoutedEventArgs e)
    {
        if (valueNames != null)
        {
            valueNames.Clear();
        }
    }

    //var value del
    private void ValueDelete_Click(object sender, RoutedEventArgs e)
    {

        if (valueNames == null)
        {
            return;
        }

        // Deleting keeps a selection nearby. With three entries, deleting index 0 selects the new
        // index 0, and deleting index 2 selects index 1. Emptying the list leaves nothing
        // selected.
        int x = ValueList.SelectedIndex;
        if (x == -1)
        {
            return;
        }

        valueNames.RemoveAt(x);
        if (x < valueNames.Count)
        {
            ValueList.SelectedIndex = x;
            ValueList.ScrollIntoView(ValueList.SelectedItem);
        }
        else
        {
            if (valueNames.Count != 0)
            {
                ValueList.SelectedIndex = valueNames.Count - 1;
                ValueList.ScrollIntoView(ValueList.SelectedItem);
            }
        }
    }

    //var value up
    private void ValueUp_Click(object sender, RoutedEventArgs e)
    {
        if (valueNames == null)
        {
            return;
        }
        int x = ValueList.SelectedIndex;
        // The top-row case is checked first; -1 then means nothing is selected.
        if (x == 0)
        {
            ShowMessage(ei<string>(1282095168));
            return;
        }
        if (x == -1)
        {
            ShowMessage(eg<string>(-1767561182));
            return;
        }
        var item = valueNames[x];
        // The entry is saved before Move so it can be reselected after Items.Refresh.
        valueNames.Move(x, x - 1);
        ValueList.Items.Refresh();

        ValueList.SelectedItem = item;
        ValueList.ScrollIntoView(item);
    }

    //var value down
    private void ValueDown_Click(object sender, RoutedEventArgs e)
    {
        if (valueNames == null)
        {
            return;
        }
        int x = ValueList.SelectedIndex;
        if (x == -1)
        {
            ShowMessage(ej<string>(1750831708));
            return;
        }

        // The last row has nowhere to go down; a message is shown instead.
        if (x == (ValueList.Items.Count - 1))
        {
            ShowMessage(eh<string>(345135828));
            return;
        }

        var item = valueNames[x];
        valueNames.Move(x, x + 1);
        ValueList.Items.Refresh();

        ValueList.SelectedItem = item;
        ValueList.ScrollIntoView(item);
    }

    //apply var value list
    private void ValueApply_Click(object sender, RoutedEventArgs e)
    {
        if (valueNames == null)
        {
            return;
        }
        // Values must be unique: 0, 1, 1 forms a group of two for 1, so the confirm dialog is
        // shown and nothing is written.
        if (valueNames.GroupBy(x => x.Value).Any(g => g.Count() > 1))
        {
            Lengths.ShowConfirm(ek<string>(-1763456127), ei<string>(-222881375), this);
            return;
        }

        // Every entry needs a non-empty name before the list can be stored.
        if (valueNames.Any(x => string.IsNullOrEmpty(x.Name)))
        {
            Lengths.ShowConfirm(ei<string>(128235708), eh<string>(1291836299), this);
            return;
        }

        var item = FieldList.SelectedItem as RecvHexFieldContentL2;

        if (item == null || item.DataConvert == null)
        {
            return;
        }
        // A fresh round-trip copy is stored, so later edits to the working list do not reach the
        // field until the next Apply.
        item.DataConvert.VNEnum = JsonConvert.DeserializeObject<NotifyingCollection<ValueNameClass>>(JsonConvert.SerializeObject(valueNames));

        ShowMessage(ei<string>(-1172547306));
    }
    #endregion
    #region fifo

    //fifo add 
    private void FifoAdd_Click(object sender, RoutedEventArgs e)
    {
        if (fifos == null)
        {
            return;
        }

        // The first channel gets a fixed starting name; each later one is derived from the last
        // channel's name by Lengths.IncrementName.
        string name = ei<string>(1512570037);
        if (fifos.Count != 0)
            name = Lengths.IncrementName(fifos.Last().name);

        var item = new CurveChannelInfo();
        item.name = name;
        fifos.Add(item);

        FifoList.SelectedItem = item;
        FifoList.ScrollIntoView(item);
    }

    //fifo clear
    private void FifoClear_Click(object sender, RoutedEventArgs e)
    {
        if (fifos != null)
        {
            fifos.Clear();
        }
    }

    //fifo del
    private void FifoDelete_Click(object sender, RoutedEventArgs e)
    {

        if (fifos == null)
        {
            return;
        }

        int x = FifoList.SelectedIndex;
        if (x == -1)
        {
            return;
        }

        // Same reselect rule as ValueDelete_Click: the following entry if there is one, otherwise
        // the new last entry.
        fifos.RemoveAt(x);
        if (x < fifos.Count)
        {
            FifoList.SelectedIndex = x;
            FifoList.ScrollIntoView(FifoList.SelectedItem);
        }
        else
        {
            if (fifos.Count != 0)
            {
                FifoList.SelectedIndex = fifos.Count - 1;
                FifoList.ScrollIntoView(FifoList.SelectedItem);
            }
        }
    }

    //fifo up
    private void FifoUp_Click(object sender, RoutedEventArgs e)
    {
        if (fifos == null)
        {
            return;
        }
        int x = FifoList.SelectedIndex;
        // As in ValueUp_Click, index 0 is checked before -1.
        if (x == 0)
        {
            ShowMessage(eh<string>(1734918094));
            return;
        }
        if (x == -1)
        {
            ShowMessage(ej<string>(1169483898));
            return;
        }
        var item = fifos[x];
        fifos.Move(x, x - 1);
        FifoList.Items.Refresh();

        FifoList.SelectedItem = item;
        FifoList.ScrollIntoView(item);
    }

    //fifo down
    private void FifoDown_Click(object sender, RoutedEventArgs e)
    {
        if (fifos == null)
        {
            return;
        }
        int x = FifoList.SelectedIndex;
        if (x == -1)
        {
            ShowMessage(eh<string>(-97945967));
            return;
        }
        if (x == (FifoList.Items.Count - 1))
        {
            ShowMessage(ei<string>(463881010));
            return;
        }

        var item = fifos[x];
        fifos.Move(x, x + 1);
        FifoList.Items.Refresh();

        FifoList.SelectedItem = item;
        FifoList.ScrollIntoView(item);
    }

    //check and apply fifo list
    private void FifoApply_Click(object sender, RoutedEventArgs e)
    {
        if (fifos == null)
        {
            return;
        }
        // Channels are checked in list order, and the first error stops the whole apply, so
        // nothing is written back.
        foreach (CurveChannelInfo fifo in fifos)
        {
            ExpErrType err = Lengths.ValidateExpression(fifo.expression);
            // An expression reported as ErrNull is normalised to an empty string, and the check
            // moves on. That change to the working copy stays even if a later channel fails.
            if (err == ExpErrType.ErrNull)
            {
                fifo.expression = "";
            }
            else if (err == ExpErrType.ErrWithOutX)
            {
                // The faulty channel's name box is focused and its text selected, so the user can
                // see which row was rejected.
                Lengths.ShowConfirm(ei<string>(128235708), ek<string>(1638593677) + fifo.expression + eh<string>(414766181), this);
                FocusFifoName(fifo);
                return;
            }
            else if (err == ExpErrType.ErrHasError)
            {
                Lengths.ShowConfirm(eh<string>(242249010), ei<string>(-290069840) + fifo.expression + ej<string>(-2106136364), this);
                FocusFifoName(fifo);
                return;
            }
        }

        // Validation passed; the round-trip copy is stored only if a field with a DataConvert is
        // still selected.
        var item = FieldList.SelectedItem as RecvHexFieldContentL2;

        if (item == null || item.DataConvert == null)
        {
            return;
        }
        item.DataConvert.FifoList = JsonConvert.DeserializeObject<NotifyingCollection<CurveChannelInfo>>(JsonConvert.SerializeObject(fifos));

        ShowMessage(ek<string>(1652097707));

    }

    #endregion

    /// <summary>
    /// Focus inside a row, such as clicking its own button, selects that row; HexDel_Click relies
    /// on this.
    /// </summary>
    private void ListViewItem_GotFocus(object sender, RoutedEventArgs e)
    {
        ((ListViewItem)sender).IsSelected = true;
    }

    /// <summary>
    /// Same focus-to-selection rule for ListBox rows.
    /// </summary>
    private void ListBoxItem_GotFocus(object sender, RoutedEventArgs e)
    {
        ((ListBoxItem)sender).IsSelected = true;
    }

    /// <summary>
    /// When the pattern matches the typed text, marking the event handled stops it from routing
    /// further, so that input never reaches the box.
    /// </summary>
    private void TypeTxtDecimal(object sender, TextCompositionEventArgs e)
    {
        if (new Regex(eg<string>(1196526481)).IsMatch(e.Text))
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Every paste into a box using this handler is blocked, whatever the clipboard holds.
    /// </summary>
    private void PasteTxtDecimal(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            e.Handled = true; // 阻断粘贴操作
        }
    }
    /// <summary>
    /// The whole clipboard text is tested, and a match blocks the paste entirely rather than
    /// pasting part of it.
    /// </summary>
    private void PasteTxtString(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            string clipboardText = Clipboard.GetText();
            if (new Regex(ek<string>(2060473895)).IsMatch(clipboardText))
            {
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Same rule as TypeTxtDecimal, using its own pattern.
    /// </summary>
    private void TypeNoLetterxString(object sender, TextCompositionEventArgs e)
    {
        if (new Regex(eh<string>(-1026459494)).IsMatch(e.Text))
        {
            e.Handled = true;
        }
    }
    /// <summary>
    /// Same rule as PasteTxtString, using its own pattern.
    /// </summary>
    private void PasteNoLetterxString(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            string clipboardText = Clipboard.GetText();
            if (new Regex(ei<string>(648786532)).IsMatch(clipboardText))
            {
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Finds the row container that the list generated for the channel, then a named TextBox inside
    /// it, and focuses that box with its text selected. If no TextBox is found, nothing happens.
    /// </summary>
    private void FocusFifoName(CurveChannelInfo fifo)
    {
        var txtBox = VisualTreeHelpers.FindNamedDescendant<TextBox>((ListViewItem)FifoList.ItemContainerGenerator.ContainerFromItem(fifo), ei<string>(1091636355));
        if (txtBox != null)
        {
            txtBox.Focus();
            txtBox.SelectAll();
        }
    }

    /// <summary>
    /// Describes one add-field button: its Caption is the button content, a non-empty Description
    /// becomes the tooltip, and TypeKey is stored in the Tag for HexAdd_Click.
    /// </summary>
    public struct FieldSpec
    {
        public string Caption;
        public string Description;
        public RecvHexFieldTypeDef TypeKey;

        public FieldSpec(string caption, string description, RecvHexFieldTypeDef typeKey)
        {
            Caption = caption;
            Description = description;
            TypeKey = typeKey;
        }
    }
}
