/*
 * A WPF text box editor for a fixed-size byte block of UnitLength × Columns bytes, shown as
 * signed, unsigned, float or hex units, or as UTF-8 text. Setting Kind, Columns, UnitLength or
 * Data re-runs Refresh, which resizes the block and rewrites the box text from the bytes. The
 * preview handlers filter input: typed characters and pasted clipboard text are limited to the set
 * allowed for the kind, and Enter clears focus. LostFocus parses the box text back into bytes and
 * assigns Data, so each commit also reformats the text through Refresh.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using publicType;

/// <summary>
/// 16进制编辑控件
/// </summary>
public partial class ByteEditor : UserControl
{
    //--------------------- 编辑数据区 begin

        /// <summary>
        /// 显示的基础类型
        /// </summary>
        private ParamValueKind kind = ParamValueKind.TYPE_UINT;

        /// <summary>
        /// 设置 当前窗口 显示的基础类型
        /// </summary>
        /// <value>The kind.</value>
        public ParamValueKind Kind
        {
            set
            {
                this.kind = value;
                this.Refresh();
            }
            get
            {
                return this.kind;
            }
        }

        /// <summary>
        /// Number of units in the block. With more than one, the box wraps and spaces separate the
        /// values.
        /// </summary>
        int columns = 1;
        /// <summary>
        /// 获取 设置 列数
        /// </summary>
        /// <value>The columns.</value>
        public  int Columns
        {
            get { return this.columns; }
            set
            {
                if (value < 1) value = 1;
                this.columns = value; this.Refresh();
            }
        }



        /// <summary>
        /// Bytes per unit. Only 1, 2, 4 and 8 are formatted and parsed, and float needs 4 or 8.
        /// </summary>
        private int unitLength = 1;

        /// <summary>
        /// 获取 设置 当前 窗口每个单位字节长度
        /// </summary>
        /// <value>The unit length.</value>
        public  int UnitLength
        {
            get { return this.unitLength; }
            set
            {
                if (value < 1) value = 1;
                this.unitLength = value; this.Refresh();
            }
        }

        /// <summary>
        /// Starts as one zero byte, which matches the default 1 × 1 block size.
        /// </summary>
        byte[] data = new byte[1];

        /// <summary>
        /// 获取 设置 窗口 字节数组
        /// </summary>
        /// <value>The data.</value>
        public  byte[] Data
        {
            get { return this.data; }
            set
            {
                // Refresh may replace the array with a padded or cut copy, so the getter can
                // return a different array from the one that was set.
                this.data = value; this.Refresh();
            }
        }

    //--------------------- 编辑数据区 end

    public string Text
    {
        get
        {
            // Reads and writes the box directly. Setting it does not change the bytes; only
            // LostFocus parses text into Data.
            return this.ValueBox.Text;
        }
        set
        {
            this.ValueBox.Text = value;
        }
    }

    public ByteEditor()
    {
        InitializeComponent();
    }

    private void Refresh()
    {
        // String kind allows multi-line input and an input method. Numeric kinds turn the input
        // method off and scroll only when there is more than one column.
        if (this.kind == ParamValueKind.TYPE_STRING)
        {
            this.ValueBox.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Visible;
            this.ValueBox.TextWrapping = System.Windows.TextWrapping.NoWrap;
            this.ValueBox.AcceptsReturn = true;
            InputMethod.SetIsInputMethodEnabled(this.ValueBox, true);
        }
        else if (this.columns > 1)
        {
            this.ValueBox.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Visible;
            this.ValueBox.TextWrapping = System.Windows.TextWrapping.Wrap;
            this.ValueBox.AcceptsReturn = false;
            InputMethod.SetIsInputMethodEnabled(this.ValueBox, false);
        }
        else
        {
            this.ValueBox.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Disabled;
            this.ValueBox.TextWrapping = System.Windows.TextWrapping.NoWrap;
            this.ValueBox.AcceptsReturn = false;
            InputMethod.SetIsInputMethodEnabled(this.ValueBox, false);
        }
        // The byte block is always kept at UnitLength × Columns bytes. It is padded with
        // zeros or cut from the end, so with a unit of 4 and 3 columns a 10-byte block gains 2
        // zero bytes. Data must not be null here.
        if (this.unitLength * this.columns != this.data.Length)
        {
            if (this.unitLength * this.columns > this.data.Length) { this.data = this.data.Concat(new byte[this.unitLength * this.columns - this.data.Length]).ToArray(); }
            else { this.data = this.data.Take(this.unitLength * this.columns).ToArray(); }
        }
        try
        {
            string str = "";
            bool unsupported = false;
            if (this.kind != ParamValueKind.TYPE_STRING)
            {
                // Each step reads one unit at offset i with BitConverter, in the machine byte
                // order. Example on a little-endian machine: unit 2, INT, bytes 01 00 FF FF 10 00
                // give "1 -1 16", and HEX gives "0001 FFFF 0010".
                for (int i = 0; i < this.data.Length; i += this.unitLength)
                {
                    switch (this.unitLength)
                    {
                        case 1:
                            if (this.kind == ParamValueKind.TYPE_INT) str += ((sbyte)this.data[i]).ToString();
                            else if (this.kind == ParamValueKind.TYPE_UINT) str += this.data[i].ToString();
                            else if (this.kind == ParamValueKind.TYPE_FLOAT) unsupported = true;
                            else if (this.kind == ParamValueKind.TYPE_HEX) str += string.Format("{0:X2}", this.data[i]);
                            break;
                        case 2:
                            if (this.kind == ParamValueKind.TYPE_INT) str += BitConverter.ToInt16(this.data, i).ToString();
                            else if (this.kind == ParamValueKind.TYPE_UINT) str += BitConverter.ToUInt16(this.data, i).ToString();
                            else if (this.kind == ParamValueKind.TYPE_FLOAT) unsupported = true;
                            else if (this.kind == ParamValueKind.TYPE_HEX) str += BitConverter.ToUInt16(this.data, i).ToString("X4");
                            break;
                        case 4:
                            if (this.kind == ParamValueKind.TYPE_INT) str += BitConverter.ToInt32(this.data, i).ToString();
                            else if (this.kind == ParamValueKind.TYPE_UINT) str += BitConverter.ToUInt32(this.data, i).ToString();
                            else if (this.kind == ParamValueKind.TYPE_FLOAT) str += BitConverter.ToSingle(this.data, i).ToString();
                            else if (this.kind == ParamValueKind.TYPE_HEX) str += BitConverter.ToUInt32(this.data, i).ToString("X8");
                            break;
                        case 8:
                            if (this.kind == ParamValueKind.TYPE_INT) str += BitConverter.ToInt64(this.data, i).ToString();
                            else if (this.kind == ParamValueKind.TYPE_UINT) str += BitConverter.ToUInt64(this.data, i).ToString();
                            else if (this.kind == ParamValueKind.TYPE_FLOAT) str += BitConverter.ToDouble(this.data, i).ToString();
                            else if (this.kind == ParamValueKind.TYPE_HEX) str += BitConverter.ToUInt64(this.data, i).ToString("X16");
                            break;
                        default:
                            unsupported = true;
                            break;
                    }
                    // Spaces go only between units, never after the last one.
                    if (i + this.unitLength < this.data.Length) str += " ";
                }
            }
            else
            {
                // Zero bytes are stripped, so the padding added on resize does not show as text.
                str += System.Text.Encoding.UTF8.GetString(this.data).Replace("\0", "");
            }
            // A single unsupported unit, meaning a 1- or 2-byte float or a unit size other than 1,
            // 2, 4 or 8, replaces the whole text with the unsupported message.
            if (unsupported) str = "不支持";
            this.Text = str;
        }
        catch (Exception)
        {
            // A formatting exception puts the error text in the box and leaves the bytes as they
            // are.
            this.Text = "出错";
        }
    }

    private void ValueBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (this.kind != ParamValueKind.TYPE_STRING)
        {
            // Negated class: typed text with any character other than digits, A–F, a–f and the
            // kind's extra signs is rejected by marking the event handled. Hex letters are
            // accepted for every numeric kind, and numbers that hold them fail to parse in
            // LostFocus and become zero.
            string pattern = "[^1234567890ABCDEFabcdef";

            // Float adds '.', '+' and '-'; UINT adds only '+'; INT adds '+' and '-'; HEX adds 'x'
            // and 'X'.
            if (this.kind == ParamValueKind.TYPE_FLOAT) pattern += ".+-";
            else if (this.kind == ParamValueKind.TYPE_UINT) pattern += "+";
            else if (this.kind == ParamValueKind.TYPE_INT) pattern += "+-";
            else if (this.kind == ParamValueKind.TYPE_HEX) pattern += "xX";
            pattern += "]";
            if (new Regex(pattern).IsMatch(e.Text)) e.Handled = true;
            return;
        }
    }

    private void ValueBox_PreviewExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        if (this.kind != ParamValueKind.TYPE_STRING)
        {
            // The same character set as for typed input, written with ranges.
            string pattern = "[^0-9a-fA-F";
            if (this.kind == ParamValueKind.TYPE_FLOAT) pattern += ".+-"; else if (this.kind == ParamValueKind.TYPE_UINT) pattern += "+"; else if (this.kind == ParamValueKind.TYPE_INT) pattern += "+-"; else if (this.kind == ParamValueKind.TYPE_HEX) pattern += "xX";
            pattern += "]";
            // Only Paste is checked. The clipboard is rewritten with the cleaned text before the
            // paste runs, so the box receives the filtered version.
            if (e.Command == ApplicationCommands.Paste)
            {
                string text = System.Windows.Clipboard.GetText();
                string original = text;
                Regex r = new Regex(pattern);
                if (this.columns > 1)
                {
                    // With several columns, each disallowed character becomes a space and runs of
                    // spaces then collapse, so "12, 34;56" becomes "12 34 56". With one column
                    // they are dropped, so "1 2" becomes "12".
                    text = r.Replace(text, " ").Trim();
                    text = new Regex(" +").Replace(text, " ");
                }
                else
                {
                    text = r.Replace(text, "");
                }
                try
                {
                    System.Windows.Clipboard.SetDataObject(text);
                }
                catch
                {
                    // If the clipboard cannot be written, the paste is cancelled whenever the
                    // clipboard text still holds a character outside the set.
                    if (r.IsMatch(original)) e.Handled = true;
                }
            }
            return;
        }
    }

    private void ValueBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (this.kind != ParamValueKind.TYPE_STRING)
        {
            // Enter clears keyboard focus instead of inserting a line, so the box loses focus,
            // which is when the text is parsed back into bytes.
            if (e.Key == Key.Return)
            {
                System.Windows.DependencyObject scope = System.Windows.Input.FocusManager.GetFocusScope((System.Windows.DependencyObject)sender); // Get reference to the FocusScope, 
                System.Windows.Input.FocusManager.SetFocusedElement(scope, null);     // the UserControl and clear focus 
                System.Windows.Input.Keyboard.ClearFocus();
            }
            // Space is blocked when there is only one column, since a single value has no
            // separators.
            if (e.Key == Key.Space && this.columns <= 1) e.Handled = true;
            return;
        }
    }

    /// <summary>
    /// Parses the box text by kind and assigns Data. Refresh then fits the result to the block and
    /// rewrites the text from the stored bytes.
    /// </summary>
    private void ValueBox_LostFocus(object sender, RoutedEventArgs e)
    {
        byte[] bytes = null;
        string hex;
        int i;
        if (this.kind == ParamValueKind.TYPE_STRING)
        {
            bytes = System.Text.Encoding.UTF8.GetBytes(this.Text);
            // Text is cut to one byte less than the block, so at least one zero byte remains after
            // Refresh pads it. Example: with an 8-byte block, "abcdefghij" gives 10 bytes, keeps
            // 7, and is padded back to 8.
            if (bytes.Length >= this.data.Length) bytes = bytes.Take(this.data.Length - 1).ToArray();
            this.Data = bytes;
            return;
        }
        else if (this.kind == ParamValueKind.TYPE_HEX)
        {
            // Spaces are removed, so units come from digit positions alone and not from
            // separators: "1 234" reads as "1234".
            hex = Regex.Replace(this.Text, "xX", "").Replace(" ", "");
            // Pads on the right with '0' to a whole number of units. Example: unit 2, "1A2" has
            // length 3, 3 % 4 = 3, so one '0' gives "1A20". A length that is already a multiple
            // gets a full extra unit of zeros, which Refresh cuts off if the block is then too
            // long.
            int padding = 2 * this.unitLength - hex.Length % (2 * this.unitLength);
            while (padding-- > 0) hex += "0";
            string text = "";
            List<byte> hexBytes = new List<byte>();
            for (i = 0; i < hex.Length; i += 2 * this.unitLength)
            {
                text = hex.Substring(i, 2 * this.unitLength);
                for (int j = 0; j < text.Length; j += 2)
                {
                    // Pairs are taken from the right end of the unit, so the last pair becomes the
                    // first byte: "1A20" yields 20 1A. An invalid pair becomes 0.
                    string pair = text.Substring(text.Length - 1 - j - 1, 2);
                    try
                    {
                        hexBytes.Add(Convert.ToByte(pair, 16));
                    }
                    catch (Exception)
                    {
                        hexBytes.Add(0);
                    }
                }
            }
            this.Data = hexBytes.ToArray();
            return;
        }

        // Values are split on runs of spaces. An empty box gives one empty value, which fails to
        // parse and becomes a zero unit.
        string[] values = new Regex(" +").Replace(this.Text, " ").Trim().Split(' ');
        // Starts as all zeros, so when fewer values than columns are typed the remaining units
        // stay zero. Values beyond Columns are ignored.
        bytes = new byte[this.data.Length];
        int valueIndex=0;
        for (i = 0; ; i++)
        {
            if (i >= this.columns) break;
            if (valueIndex >= values.Length) break;
            byte[] unitBytes = new byte[this.unitLength];
            try
            {
                // Convert uses the current culture. Malformed or out-of-range values, such as 200
                // for a 1-byte INT, throw, and the catch stores a zero unit. A 1- or 2-byte float
                // and unit sizes other than 1, 2, 4 and 8 leave the zero unit as it is.
                switch (this.unitLength)
                {
                    case 1:
                        if (this.kind == ParamValueKind.TYPE_INT) unitBytes = new byte[] { (byte)Convert.ToSByte(values[valueIndex]) };
                        else if (this.kind == ParamValueKind.TYPE_UINT) unitBytes = new byte[] { Convert.ToByte(values[valueIndex]) };
                        break;
                    case 2:
                        if (this.kind == ParamValueKind.TYPE_INT) unitBytes = BitConverter.GetBytes(Convert.ToInt16(values[valueIndex]));
                        else if (this.kind == ParamValueKind.TYPE_UINT) unitBytes = BitConverter.GetBytes(Convert.ToUInt16(values[valueIndex]));
                        break;
                    case 4:
                        if (this.kind == ParamValueKind.TYPE_INT) unitBytes = BitConverter.GetBytes(Convert.ToInt32(values[valueIndex]));
                        else if (this.kind == ParamValueKind.TYPE_UINT) unitBytes = BitConverter.GetBytes(Convert.ToUInt32(values[valueIndex]));
                        else if (this.kind == ParamValueKind.TYPE_FLOAT) unitBytes = BitConverter.GetBytes(Convert.ToSingle(values[valueIndex]));
                        break;
                    case 8:
                        if (this.kind == ParamValueKind.TYPE_INT) unitBytes = BitConverter.GetBytes(Convert.ToInt64(values[valueIndex]));
                        else if (this.kind == ParamValueKind.TYPE_UINT) unitBytes = BitConverter.GetBytes(Convert.ToUInt64(values[valueIndex]));
                        else if (this.kind == ParamValueKind.TYPE_FLOAT) unitBytes = BitConverter.GetBytes(Convert.ToDouble(values[valueIndex]));
                        break;
                }
            }
            catch (Exception)
            {
                unitBytes = new byte[this.unitLength];
            }
            // Each unit lands at offset i × UnitLength in BitConverter's machine byte order, which
            // matches how Refresh reads it back.
            Buffer.BlockCopy(unitBytes, 0, bytes, i * this.unitLength, this.unitLength);
            valueIndex++;
        }
        this.Data = bytes;
    }
}
