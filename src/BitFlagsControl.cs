using System;
using System.Threading;
using System.Windows.Controls;

public partial class BitFlagsControl
{
    public publicType.PacketSendL1 Packet;
    public delegate void PacketSendHandler(publicType.PacketSendL1 packet);
    public event PacketSendHandler PacketSent;
    int byteCount = 1;
    // Set for a Radiobox panel, where one bit at most is set; a Checkbox panel clears it.
    protected bool oneOfMany = true;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public BitFlagsControl(int bytes = 1)
    {
        InitializeComponent();
        byteCount = bytes;
        // Boxes are added from the highest bit down. Each Tag holds its bit index, e.g. 15 to 0
        // for two bytes.
        for (int i = 0; i < bytes * 8; i++)
        {
            System.Windows.Controls.CheckBox checkBox = new System.Windows.Controls.CheckBox();
            checkBox.Content = ((bytes * 8 - 1) - i).ToString(Module.ej<string>(-393148691));
            checkBox.Tag = (bytes * 8 - 1) - i;
            checkBox.Padding = new System.Windows.Thickness(0, 2, 6, 2);
            checkBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            checkBox.Width = 36;
            checkBox.Style = Resources[Module.ek<string>(-538870111)] as System.Windows.Style;
            BitsPanel.Children.Add(checkBox);
            checkBox.Click += OnBitClick;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnBitClick(object sender, System.Windows.RoutedEventArgs e)
    {
        CheckBox clicked = sender as CheckBox;
        ulong value = 0;
        foreach (CheckBox box in BitsPanel.Children)
        {
            if (clicked == null)
            {
                if (box.IsChecked == true)
                {
                    value |= (ulong)1 << (int)box.Tag;
                }
            }
            else
            {
                // In a one-of-many panel, checking one box clears every other box. Unchecking it
                // leaves the value at 0.
                if (oneOfMany && clicked.IsChecked == true && clicked != box)
                {
                    box.IsChecked = false;
                }
                if (box.IsChecked == true)
                {
                    value |= (ulong)1 << (int)box.Tag;
                }
            }
        }
        // The width appended is twice the byte count, e.g. 4 digits for two bytes.
        ValueBox.Text = value.ToString(Module.ei<string>(723859399) + (byteCount * 2));
        // A null sender means a Refresh call rather than a user click, so no packet is sent.
        if (sender != null)
        {
            if (PacketSent != null)
            {
                PacketSent.Invoke(Packet);
            }
        }
    }

    void OnValueTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        if (ValueBox.Text == "")
        {
            return;
        }
        // Invalid or overflowing hex leaves the boxes unchanged.
        ulong value;
        try
        {
            value = Convert.ToUInt64(ValueBox.Text, 16);
        }
        catch
        {
            return;
        }
        int count = 0;
        foreach (CheckBox box in BitsPanel.Children)
        {
            if ((value & (((ulong)1) << (int)box.Tag)) != 0)
            {
                // In a one-of-many panel only the first set bit in panel order stays checked,
                // which is the highest one. For example, 0x05 keeps bit 2.
                if (oneOfMany && count != 0)
                {
                    box.IsChecked = false;
                }
                else
                {
                    box.IsChecked = true;
                }
                count++;
            }
            else
            {
                box.IsChecked = false;
            }
        }
        // When a one-of-many panel's text has more than one set bit, a worker queues Refresh on the
        // UI thread. It can only run after this handler returns, and then it rewrites the text to
        // the single bit that stayed checked.
        if (oneOfMany && count > 1)
        {
            Thread thread = new Thread(RefreshFromWorker);
            thread.Start();
        }
    }

    void RefreshFromWorker()
    {
        Dispatcher.Invoke(new Action(Refresh));
    }

    void Refresh()
    {
        OnBitClick(null, null);
    }
}
