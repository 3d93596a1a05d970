/*
 * Handles the main window's log and packet-group controls: saving and live-recording the log,
 * clearing logs and counters, resizing panes, filtering hex and numeric input, and loading,
 * exporting, adding, copying and removing packet groups. Live recording shares logBuffer,
 * logWriter, logLock and flushTimer with FlushLogFile. Turning recording on opens a log file and
 * arms the timer, and each tick writes and clears the buffer. Turning it off flushes once more,
 * disarms the timer, and closes the writer under the lock. The group handlers edit packetGroups
 * and select entries through GroupComboBox.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Newtonsoft.Json;

using publicType;

#pragma warning disable CA2211
public partial class MainWindow : Window
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSaveLogClick(object sender, RoutedEventArgs e)
    {
        // The save runs on its own thread through context.SaveFile, so the UI thread is not held
        // up; the dialog and owner reach that thread through the context's fields.
        CallForwarders context = new CallForwarders();
        context.Owner = this;

        SaveFileDialog fileDialog = new SaveFileDialog();
        fileDialog.FileName = "log.txt";
        fileDialog.Filter = "Text file (*.txt)|*.txt";
        context.SaveDialog = fileDialog;

        // ShowDialog returns bool?, so only a confirmed save (true) starts the thread; cancel or
        // close does nothing.
        if (context.SaveDialog.ShowDialog() == true)
        {
            new Thread(new ThreadStart(context.SaveFile)).Start();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnToggleLogClick(object sender, RoutedEventArgs e)
    {
        State.RTLogSave = !State.RTLogSave;

        if (State.RTLogSave == true)
        {
            // One-shot timer: FlushLogFile fires after 5000 ms and re-arms itself while RTLogSave
            // stays true, so buffered log text is written about every 5 s.
            flushTimer.Change(5000, Timeout.Infinite);

            // The file name is the start time as year-month-day-hour-minute-second, e.g. a name of
            // the form yyyy-MM-dd-hh-mm-ss.log in the Log folder.
            string date = DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss");
            string directory = GetDocumentsPath() + "\\Log";
            // StreamWriter cannot create folders, so the Log directory must exist before the
            // writer is opened below.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // AutoFlush pushes each Write in FlushLogFile straight to disk instead of holding it
            // in the StreamWriter's own buffer.
            logWriter = new StreamWriter(directory + "\\" + date + ".log");
            logWriter.AutoFlush = true;
        }
        else
        {
            // The final flush writes whatever text came in since the last tick. RTLogSave is
            // already false here, so FlushLogFile does not re-arm the timer.
            FlushLogFile(null);
            // A due time of Timeout.Infinite disables the one-shot timer.
            flushTimer.Change(Timeout.Infinite, Timeout.Infinite);
            // Under logLock, so a timer callback already running never writes to a closed writer.
            lock (logLock)
            {
                logWriter?.Close();
                logWriter = null;
            }
        }
    }

    /// <summary>
    /// This is the flushTimer callback, and toggle-off also calls it directly. The buffer is
    /// written and cleared only while a writer is open. With no writer, the text stays in
    /// logBuffer.
    /// </summary>
    private void FlushLogFile(object state)
    {
        lock (logLock)
        {
            if (logWriter != null)
            {
                logWriter.Write(logBuffer.ToString());
                logBuffer.Clear();
            }
        }
        // Re-arming happens outside the lock and only while recording is on. Once recording is
        // switched off, the chain of ticks ends.
        if (State.RTLogSave == true)
        {
            flushTimer.Change(5000, Timeout.Infinite);
        }
    }

    private void OnClearAllClick(object sender, RoutedEventArgs e)
    {
        LogEditor.Clear();
        ErrorLogEditor.Clear();
        // Clearing everything also zeroes the Tx counter and both Rx counters (RxCnt and
        // RxCntFast).
        State.TxCnt = 0;
        State.RxCnt = 0;
        State.RxCntFast = 0;
    }

    private void OnClearErrorLogClick(object sender, RoutedEventArgs e)
    {
        ErrorLogEditor.Clear();
    }

    private void OnResetRxCountClick(object sender, RoutedEventArgs e)
    {
        State.RxCnt = 0;
        State.RxCntFast = 0;
    }

    private void OnResetTxCountClick(object sender, RoutedEventArgs e)
    {
        State.TxCnt = 0;
    }

    /// <summary>
    /// Mouse-down reset clears all three counters at once, like the two separate Rx and Tx reset
    /// buttons combined.
    /// </summary>
    private void OnResetCountsMouseDown(object sender, MouseButtonEventArgs e)
    {
        State.RxCnt = 0;
        State.RxCntFast = 0;
        State.TxCnt = 0;
    }

    /// <summary>
    /// Returns true only when the dialog result is true. False, or null from closing the window,
    /// both give false.
    /// </summary>
    public bool ShowPrompt(string title, string label)
    {
        MessageDialog inputDialog = new MessageDialog(title, label, true);
        inputDialog.Owner = this;
        bool? res = inputDialog.ShowDialog();
        if (res == true) return true;
        else return false;
    }

    //设置txt1伸展
    private void OnShowErrorLogClick(object sender, RoutedEventArgs e)
    {
        // Star heights 2:1 give the main log two thirds of the pane and the error log one third.
        // The hide handler sets row 2 to 0 star, which collapses it.
        LogGrid.RowDefinitions[1].Height = new GridLength(2, GridUnitType.Star);
        LogGrid.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
        ErrorLogEditor.Clear();
    }

    private void OnHideErrorLogClick(object sender, RoutedEventArgs e)
    {
        LogGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
        LogGrid.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
        ErrorLogEditor.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSetAddressClick(object sender, RoutedEventArgs e)
    {
        ValueInputWindow inputDialog = new ValueInputWindow(State.DeviceID);
        inputDialog.Owner = this;
        bool? res = inputDialog.ShowDialog();

        if (res == true)
        {
            // DeviceID is updated before the request is sent, so it keeps the new value even when
            // the send fails.
            State.DeviceID = inputDialog.ParsedValue;
            // The SET_PARAM payload is the byte 0x80 followed by the bytes ToByteArray produces
            // for the new ID.
            byte[] data = new byte[] { 0x80 }.Concat(ToByteArray(inputDialog.ParsedValue)).ToArray();
            if (SendRequest(null, device_id_enum.DEVICE_COMMON, (byte)msgid_common_out_enum.MSG_COMMON_OUT_SET_PARAM, data, null) != SendResult.RetOK)
            {
                ShowPrompt("Info", "Set address fail!");
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Only the newly typed text is checked. Any character other than a hex digit or space
        // cancels the input by marking it handled.
        if (new Regex("[^0-9A-Fa-f ]").IsMatch(e.Text))
        {
            ShowMessage("Only hexadecimal characters are allowed!");
            e.Handled = true;
        }
    }

    // 二进制复制函数，主要用于删除复制过来的数据 44 44  -> 4444
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnPasteExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            string text = Clipboard.GetText();

            // Pasted text may also contain CR and LF, so multi-line hex pastes pass this check.
            if (new Regex("[^0-9A-Fa-f \r\n]").IsMatch(text))
            {
                ShowMessage("Only hexadecimal characters are allowed!");
                e.Handled = true;
            }

            // Spaces and CR are removed but LF is kept, so "44 44\r\n55" becomes "4444\n55". The
            // clipboard itself is overwritten with the result.
            Clipboard.SetText(text.Replace(" ", "").Replace("\r", ""));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnPreviewNumericInput(object sender, TextCompositionEventArgs e)
    {
        // Digits only. Unlike the hex filter, rejected characters are dropped silently with no
        // message.
        if (new Regex("[^0-9]").IsMatch(e.Text))
        {
            e.Handled = true;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            string text = Clipboard.GetText();
            // A paste containing any non-digit is blocked; the clipboard is left unchanged.
            if (new Regex("[^0-9]").IsMatch(text))
            {
                e.Handled = true;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnSpinBoxLostFocus(object sender, RoutedEventArgs e)
    {
        TextBox textBox = sender as TextBox;

        try
        {
            // int.Parse accepts surrounding whitespace and a sign, so " 007" is rewritten as "7".
            // A negative value is replaced by 1000. Empty, non-numeric or out-of-range text throws
            // and the box is set to "0.020".
            int value = int.Parse(textBox.Text);
            if (value < 0) value = 1000;
            textBox.Text = value.ToString();
        }
        catch (Exception)
        {
            textBox.Text = "0.020";
        }
    }

    private void OnKeyDownEntry(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // Clearing the focused element of the box's focus scope and the keyboard focus makes
            // the box lose focus, so Enter ends editing.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
            Keyboard.ClearFocus();
            e.Handled = true;
        }
        else if (e.Key == Key.Space)
        {
            // Space is swallowed here, so boxes using this handler never receive a space
            // keystroke.
            e.Handled = true;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSpinBoxValidate(object sender, RoutedEventArgs e)
    {
        TextBox textBox = sender as TextBox;
        int value;
        try
        {
            // Same parse and clamp rule as OnSpinBoxLostFocus, but failed input falls back to "0".
            value = int.Parse(textBox.Text);
            if (value < 0) value = 1000;
            textBox.Text = value.ToString();
        }
        catch (Exception)
        {
            textBox.Text = "0";
        }
    }

    private void OnEnterKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
            Keyboard.ClearFocus();
        }
    }

    private void OnShowSplitLayoutClick(object sender, RoutedEventArgs e)
    {
        // Star widths 1:2 give the side column two thirds of the width. The hide handler sets
        // column 1 to 0 star.
        ColumnGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
        ColumnGrid.ColumnDefinitions[1].Width = new GridLength(2, GridUnitType.Star);
    }

    private void OnHideSideColumnClick(object sender, RoutedEventArgs e)
    {
        ColumnGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
        ColumnGrid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Star);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnLoadGroupsClick(object sender, RoutedEventArgs e)
    {
        ObservableCollection<PacketGroupL0> groups;

        var openFileDialog = new System.Windows.Forms.OpenFileDialog();
        openFileDialog.Filter = "Json file (*.json)|*.json";

        if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            ShowPrompt("Info", "Open file fail!");
            return;
        }

        // FileShare.ReadWrite lets the file open even while another process holds it open for
        // writing.
        var fs = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        var stm = new StreamReader(fs);
        string str = stm.ReadToEnd();
        stm.Close();
        fs.Close();

        try
        {
            // Malformed JSON throws JsonException, which is caught and mapped to null so the check
            // below covers it.
            groups = JsonConvert.DeserializeObject<ObservableCollection<PacketGroupL0>>(str);
        }
        catch (JsonException)
        {
            groups = null;
        }

        // DeserializeObject returns null for empty input or a JSON null; text that is not group
        // JSON is taken as null too.
        if (groups == null)
        {
            ShowPrompt("Info", "Import fail!");
            return;
        }

        // Imported groups are shown in PacketGroupWindow first. They are appended to packetGroups
        // only when that dialog returns true and the list is not empty.
        var groupDialog = new PacketGroupWindow(groups);
        groupDialog.Owner = this;

        if (groupDialog.ShowDialog() == true)
        {
            if (groups.Count == 0)
                return;

            foreach (var item in groups)
            {
                packetGroups.Add(item);
            }
            // The selection index is set to the last GroupComboBox entry, Items.Count - 1.
            State.GroupSelectIndex = GroupComboBox.Items.Count - 1;
        }
    }

    void OnExportGroupsClick(object sender, RoutedEventArgs e)
    {
        var exportDialog = new PacketExportWindow(packetGroups);
        exportDialog.Owner = this;
        exportDialog.ShowDialog();
    }

    private void OnAddGroupClick(object sender, RoutedEventArgs e)
    {
        var group = new PacketGroupL0();
        // A new default group is appended and selected straight away.
        packetGroups.Add(group);
        GroupComboBox.SelectedItem = group;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCopyGroupClick(object sender, RoutedEventArgs e)
    {
        int selectIndex = GroupComboBox.SelectedIndex;

        if (GroupComboBox.SelectedIndex == -1)
        {
            ShowMessage("No corresponding data!");
            return;
        }

        PacketGroupL0 item;
        // Serializing and deserializing gives a deep copy of everything JSON carries, so edits to
        // the copy leave the original's nested data untouched.
        item = JsonConvert.DeserializeObject<PacketGroupL0>(JsonConvert.SerializeObject(packetGroups[selectIndex]));
        item.GroupName = item.GroupName + " - Copy";

        // The copy goes directly after its source: copying index 2 named "A" inserts "A - Copy" at
        // index 3.
        packetGroups.Insert(selectIndex + 1, item);
        GroupComboBox.SelectedItem = item;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRemoveGroupClick(object sender, RoutedEventArgs e)
    {
        int selectIndex = GroupComboBox.SelectedIndex;

        if (GroupComboBox.SelectedIndex == -1)
        {
            ShowMessage("No corresponding data!");
            return;
        }

        // Only the removal happens here; no new selection is set.
        packetGroups.RemoveAt(selectIndex);
    }

    private sealed partial class CallForwarders
    {
        /// <summary>
        /// Both fields are set on the UI thread before the save thread starts.
        /// </summary>
        public SaveFileDialog SaveDialog;
        public MainWindow Owner;
    }
}
#pragma warning restore CA2211
