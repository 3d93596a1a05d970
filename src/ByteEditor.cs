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
                this.EnginFrash();
            }
            get
            {
                return this.kind;
            }
        }

        int columns = 1;
        /// <summary>
        /// 获取 设置 列数
        /// </summary>
        /// <value>The columns.</value>
        public  int ElementSize
        {
            get { return this.columns; }
            set
            {
                // Clamped to at least 1 so the block length never becomes zero.
                if (value < 1) value = 1;
                this.columns = value; this.EnginFrash();
            }
        }



        private int unitLength = 1;

        /// <summary>
        /// 获取 设置 当前 窗口每个单位字节长度
        /// </summary>
        /// <value>The unit length.</value>
        public  int ElementCount
        {
            get { return this.unitLength; }
            set
            {
                if (value < 1) value = 1;
                this.unitLength = value; this.EnginFrash();
            }
        }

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
                // Stores the reference. A new array replaces it only when the length must change.
                this.data = value; this.EnginFrash();
            }
        }

    //--------------------- 编辑数据区 end

    public string Text
    {
        get
        {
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

    /// <summary>
    /// Applies the layout for the current kind and columns, fits the block to its length, then
    /// renders it as text.
    /// </summary>
    private void EnginFrash()
    {
        if (this.kind == ParamValueKind.TYPE_STRING)
        {
            this.ValueBox.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Visible;
            this.ValueBox.TextWrapping = System.Windows.TextWrapping.NoWrap;
            this.ValueBox.AcceptsReturn = true;
            // Input method is enabled only for text, so typed characters outside ASCII can be
            // entered.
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
        // The byte block is always kept at ElementCount × ElementSize bytes. It is padded with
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
            bool bzf = false;
            if (this.kind != ParamValueKind.TYPE_STRING)
            {
                for (int i = 0; i < this.data.Length; i += this.unitLength)
                {
                    switch (this.unitLength)
                    {
                        case 1:
                            // The sbyte cast reads the byte as two's complement, so 0xFF shows as
                            // -1.
                            if (this.kind == ParamValueKind.TYPE_INT) str += ((sbyte)this.data[i]).ToString();
                            else if (this.kind == ParamValueKind.TYPE_UINT) str += this.data[i].ToString();
                            else if (this.kind == ParamValueKind.TYPE_FLOAT) bzf = true;
                            else if (this.kind == ParamValueKind.TYPE_HEX) str += string.Format("{0:X2}", this.data[i]);
                            break;
                        case 2:
                            // BitConverter reads and writes in the machine's byte order.
                            if (this.kind == ParamValueKind.TYPE_INT) str += BitConverter.ToInt16(this.data, i).ToString();
                            else if (this.kind == ParamValueKind.TYPE_UINT) str += BitConverter.ToUInt16(this.data, i).ToString();
                            else if (this.kind == ParamValueKind.TYPE_FLOAT) bzf = true;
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
                        // Unit lengths other than 1, 2, 4 and 8 cannot be shown.
                        default:
                            bzf = true;
                            break;
                    }
                    if (i + this.unitLength < this.data.Length) str += " ";
                }
            }
            else
            {
                // NUL bytes are removed, so zero padding does not appear as text.
                str += System.Text.Encoding.UTF8.GetString(this.data).Replace("\0", "");
            }
            // A single unsupported unit replaces the whole text with the message.
            if (bzf) str = "不支持";
            this.Text = str;
        }
        catch (Exception)
        {
            this.Text = "出错";
        }
    }

    private void ValueBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (this.kind != ParamValueKind.TYPE_STRING)
        {
            // Negated character class: input containing any character outside the set is rejected.
            // Hex digits are allowed for every numeric kind.
            string tbz = "[^1234567890ABCDEFabcdef";

            if (this.kind == ParamValueKind.TYPE_FLOAT) tbz += ".+-";
            else if (this.kind == ParamValueKind.TYPE_UINT) tbz += "+";
            else if (this.kind == ParamValueKind.TYPE_INT) tbz += "+-";
            else if (this.kind == ParamValueKind.TYPE_HEX) tbz += "xX";
            tbz += "]";
            if (new Regex(tbz).IsMatch(e.Text)) e.Handled = true;
            return;
        }
    }

    private void ValueBox_PreviewExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
        if (this.kind != ParamValueKind.TYPE_STRING)
        {
            string tbz = "[^0-9a-fA-F";
            if (this.kind == ParamValueKind.TYPE_FLOAT) tbz += ".+-"; else if (this.kind == ParamValueKind.TYPE_UINT) tbz += "+"; else if (this.kind == ParamValueKind.TYPE_INT) tbz += "+-"; else if (this.kind == ParamValueKind.TYPE_HEX) tbz += "xX";
            tbz += "]";
            if (e.Command == ApplicationCommands.Paste)
            {
                string text = System.Windows.Clipboard.GetText();
                string original = text;
                Regex r = new Regex(tbz);
                if (this.columns > 1)
                {
                    // With several columns each run of disallowed characters becomes one space, so
                    // "1,2;;3" pastes as "1 2 3".
                    text = r.Replace(text, " ").Trim();
                    text = new Regex(" +").Replace(text, " ");
                }
                else
                {
                    text = r.Replace(text, "");
                }
                try
                {
                    // Replaces the clipboard contents with the filtered text, so the paste that
                    // follows inserts only allowed characters.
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
            if (e.Key == Key.Return)
            {
                // Clearing focus raises LostFocus, which writes the typed values back into the
                // bytes.
                System.Windows.DependencyObject scope = System.Windows.Input.FocusManager.GetFocusScope((System.Windows.DependencyObject)sender); // Get reference to the FocusScope, 
                System.Windows.Input.FocusManager.SetFocusedElement(scope, null);     // the UserControl and clear focus 
                System.Windows.Input.Keyboard.ClearFocus();
            }
            // Spaces separate values, so they are only accepted when there is more than one
            // column.
            if (e.Key == Key.Space && this.columns <= 1) e.Handled = true;
            return;
        }
    }

    private void ValueBox_LostFocus(object sender, RoutedEventArgs e)
    {
        byte[] lsz = null;
        string bzf;
        int i;
        if (this.kind == ParamValueKind.TYPE_STRING)
        {
            lsz = System.Text.Encoding.UTF8.GetBytes(this.Text);
            // Keeps at most one byte less than the block. The Data setter then pads the result
            // back to full length with zero bytes.
            if (lsz.Length >= this.data.Length) lsz = lsz.Take(this.data.Length - 1).ToArray();
            this.Data = lsz;
            return;
        }
        else if (this.kind == ParamValueKind.TYPE_HEX)
        {
            bzf = Regex.Replace(this.Text, "xX", "").Replace(" ", "");
            // Pads with '0' toward a whole number of groups of 2 × unit digits. With a unit of 2,
            // "ABC" becomes "ABC0".
            int y = 2 * this.unitLength - bzf.Length % (2 * this.unitLength);
            while (y-- > 0) bzf += "0";
            string text = "";
            List<byte> luy = new List<byte>();
            for (i = 0; i < bzf.Length; i += 2 * this.unitLength)
            {
                text = bzf.Substring(i, 2 * this.unitLength);
                for (int j = 0; j < text.Length; j += 2)
                {
                    // Reads hex pairs from the right end of each group, so the lowest byte is
                    // stored first. With a unit of 2, "1234" becomes the bytes 0x34, 0x12.
                    string k = text.Substring(text.Length - 1 - j - 1, 2);
                    try
                    {
                        luy.Add(Convert.ToByte(k, 16));
                    }
                    catch (Exception)
                    {
                        luy.Add(0);
                    }
                }
            }
            // The Data setter pads or truncates this list to the block length, so surplus groups
            // are dropped.
            this.Data = luy.ToArray();
            return;
        }

        // Values are separated by runs of spaces. Empty text yields one empty value, which fails
        // to convert and stays zero.
        string[] stz = new Regex(" +").Replace(this.Text, " ").Trim().Split(' ');
        // Starts from a zero-filled block, so columns without a typed value become zero.
        lsz = new byte[this.data.Length];
        int kll=0;
        for (i = 0; ; i++)
        {
            // Values beyond the column count are ignored.
            if (i >= this.columns) break;
            if (kll >= stz.Length) break;
            byte[] xbl = new byte[this.unitLength];
            try
            {
                switch (this.unitLength)
                {
                    case 1:
                        if (this.kind == ParamValueKind.TYPE_INT) xbl = new byte[] { (byte)Convert.ToSByte(stz[kll]) };
                        else if (this.kind == ParamValueKind.TYPE_UINT) xbl = new byte[] { Convert.ToByte(stz[kll]) };
                        break;
                    case 2:
                        if (this.kind == ParamValueKind.TYPE_INT) xbl = BitConverter.GetBytes(Convert.ToInt16(stz[kll]));
                        else if (this.kind == ParamValueKind.TYPE_UINT) xbl = BitConverter.GetBytes(Convert.ToUInt16(stz[kll]));
                        break;
                    case 4:
                        if (this.kind == ParamValueKind.TYPE_INT) xbl = BitConverter.GetBytes(Convert.ToInt32(stz[kll]));
                        else if (this.kind == ParamValueKind.TYPE_UINT) xbl = BitConverter.GetBytes(Convert.ToUInt32(stz[kll]));
                        else if (this.kind == ParamValueKind.TYPE_FLOAT) xbl = BitConverter.GetBytes(Convert.ToSingle(stz[kll]));
                        break;
                    case 8:
                        if (this.kind == ParamValueKind.TYPE_INT) xbl = BitConverter.GetBytes(Convert.ToInt64(stz[kll]));
                        else if (this.kind == ParamValueKind.TYPE_UINT) xbl = BitConverter.GetBytes(Convert.ToUInt64(stz[kll]));
                        else if (this.kind == ParamValueKind.TYPE_FLOAT) xbl = BitConverter.GetBytes(Convert.ToDouble(stz[kll]));
                        break;
                }
            }
            catch (Exception)
            {
                // An unparsable or out-of-range value, such as "300" for a 1-byte unsigned unit,
                // is stored as zeros. Float with 1 or 2 bytes also stays zero.
                xbl = new byte[this.unitLength];
            }
            Buffer.BlockCopy(xbl, 0, lsz, i * this.unitLength, this.unitLength);
            kll++;
        }
        this.Data = lsz;
    }
}
