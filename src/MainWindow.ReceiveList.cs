/*
 * Event handlers for the main window's receive-list controls. A dialog edits the custom CAN FD bit
 * timing, stores a copy in State and sends it to the device as a "SetCanTiming" parameter message.
 * Other handlers bring up a single filter window, turn the mouse wheel into horizontal scrolling,
 * and open packet, name and expression windows from the bound data. One handler clears the
 * receive-hex parse flag unless at least one packet in the selected group is ticked.
 */
using Dragablz;
using Microsoft.Win32;
using NCalc;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Media;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using publicType;

/// <summary>
/// MainWindow.xaml 的交互逻辑
/// </summary>
public partial class MainWindow : System.Windows.Window
{
    private void WriteCustomFdConfig(object sender, RoutedEventArgs e)
    {
        CanTimingWindow canTimingWindow = new CanTimingWindow(State.FDCustom);
        canTimingWindow.Title = "CAN Bit Timing";
        canTimingWindow.Owner = this;
        bool? result = canTimingWindow.ShowDialog();
        // A cancelled or closed dialog returns false or null, so State and the device stay
        // unchanged.
        if (result != true)
        {
            return;
        }
        // The JSON round trip stores a separate BitTimingConfig copy, so later changes to the
        // dialog's Config object do not reach State.FDCustom.
        State.FDCustom = Newtonsoft.Json.JsonConvert.DeserializeObject<BitTimingConfig>(Newtonsoft.Json.JsonConvert.SerializeObject(canTimingWindow.Config));

        List<byte> payload = new List<byte>();
        // The first of the two leading bytes is the enable flag (1 or 0) and the second stays
        // zero.
        payload.AddRange(new byte[2]);
        payload[0] = canTimingWindow.Config.Enable ? (byte)1 : (byte)0;
        // The byte width of each field comes from its declared type, and BitConverter writes it in
        // the machine's byte order.
        payload.AddRange(BitConverter.GetBytes(canTimingWindow.Config.Prescal));
        payload.AddRange(BitConverter.GetBytes(canTimingWindow.Config.Sjw));
        payload.AddRange(BitConverter.GetBytes(canTimingWindow.Config.Seg1));
        payload.AddRange(BitConverter.GetBytes(canTimingWindow.Config.Seg2));
        // The ASCII command name goes before the binary fields, so the message is "SetCanTiming"
        // followed by the flag bytes and the four timing values.
        byte[] data = Enumerable.Concat(Encoding.ASCII.GetBytes("SetCanTiming"), payload).ToArray();

        SendRequest(null, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_SET_PARAM, data, null);
    }

    private void OnFilterClick(object sender, RoutedEventArgs e)
    {
        bool found = false;
        // Every open FilterWindow is restored and activated, so an existing one is reused instead
        // of a second one being created.
        foreach (Window win in Application.Current.Windows)
        {
            if (win.GetType() == typeof(FilterWindow))
            {
                win.Activate();
                win.WindowState = WindowState.Normal;
                found = true;
            }
        }

        if (!found)
        {
            filterWindow = new FilterWindow(this);
            filterWindow.Owner = this;
            filterWindow.Show();
        }
    }

    private void OnScrollViewerMouseWheel(object sender, MouseWheelEventArgs e)
    {
        ScrollViewer scrollViewer = (ScrollViewer)sender;
        // A negative delta (wheel turned toward the user) moves one line right, and a positive
        // delta moves one line left, whatever the size of the delta.
        if (e.Delta < 0)
        {
            scrollViewer.LineRight();
        }
        else
        {
            scrollViewer.LineLeft();
        }
        // Marking the event handled stops it from also scrolling any enclosing vertical scroller.
        e.Handled = true;
    }

    private void OnRecvItemClick(object sender, RoutedEventArgs e)
    {
        PacketRecvL1 packetRecvL1 = (PacketRecvL1)(sender as Button).DataContext;
        // A second window is opened only while the packet's IsWinShow flag is false.
        if (!packetRecvL1.IsWinShow)
        {
            PacketRecvWindow win = new PacketRecvWindow(packetRecvL1);
            win.Owner = this;
            win.Show();
        }
    }

    private void OnRecvTextBlockMouseDown(object sender, MouseButtonEventArgs e)
    {
        PacketNameWindow win = new PacketNameWindow((PacketRecvL1)(sender as TextBlock).DataContext);
        win.Owner = this;
        win.ShowDialog();
    }

    private void OnHexFieldButtonClick(object sender, RoutedEventArgs e)
    {
        Button button = sender as Button;
        // The method returns without showing anything if the sender, its data context or the
        // conversion is missing.
        if (button == null)
        {
            return;
        }
        RecvHexFieldContentL2 recvHexFieldContent = button.DataContext as RecvHexFieldContentL2;
        if (recvHexFieldContent == null)
        {
            return;
        }
        if (recvHexFieldContent.DataConvert == null)
        {
            return;
        }
        ExpressionWindow expressionWindow = new ExpressionWindow(recvHexFieldContent.DataConvert);
        expressionWindow.Owner = this;
        expressionWindow.ShowDialog();
    }

    private void OnRecvHexListParse(object sender, RoutedEventArgs e)
    {
        bool check = false;
        // With an empty list the flag is cleared without a prompt; with packets but none ticked, a
        // prompt asks the user to tick them first.
        if (packetGroups[State.GroupSelectIndex].RecvHexList.Count != 0)
        {
            foreach (PacketRecvL1 packet in packetGroups[State.GroupSelectIndex].RecvHexList)
            {
                if (packet.Checked)
                {
                    check = true;
                    break;
                }
            }

            if (check == true)
            {
                // If any packet is ticked, the method returns here and RecvHexParse keeps its
                // current value.
                return;
            }
            ShowPrompt("提示", "请先勾选所有需要拆分的接收包");
        }

        State.RecvHexParse = false;
    }

    /// <summary>
    /// The handler does nothing and leaves the event unhandled, so it keeps routing.
    /// </summary>
    private void OnNoOpClick(object sender, RoutedEventArgs e)
    {

    }
}
