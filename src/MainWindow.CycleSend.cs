/*
 * Runs a timer-driven cyclic send over the selected packet group's CycleSendList. Each tick stops
 * the timer, finds the next checked entry, sends it, and re-arms the timer with that entry's
 * delay. CycleIndex carries the position from one tick to the next, and a send failure logs the
 * reason and stops the cycle. The button handlers send a single entry or open an editor for it,
 * and ProcessPacket sends a packet only when the device and CAN are open and the packet's Trigger
 * flag is set.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

public partial class MainWindow : System.Windows.Window
{
    #region 循环发送
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RunCycleSend(object state)
    {
        // The timer is halted first so no further tick fires while this one is selecting and
        // sending; it is re-armed only after a successful send.
        ChangeTimer(CycleTimer, System.Threading.Timeout.Infinite, 0);
        if (!State.OpenStatus)
        {
            ShowMessage(Module.eg<string>(-2050972208));
            StopCycle(null, null);
            return;
        }
        // The group may have been removed (no selection) or its list emptied while the cycle ran;
        // with no entry to send, the cycle ends.
        if (State.GroupSelectIndex < 0 || packetGroups[State.GroupSelectIndex].CycleSendList.Count == 0)
        {
            State.IsCycleSendStart = false;
            return;
        }

        // This counts unchecked entries passed over in this tick; once it reaches the list length
        // no entry is checked, so the cycle ends instead of looping forever.
        int skipped = 0;
        while (true)
        {
            if (CycleIndex >= packetGroups[State.GroupSelectIndex].CycleSendList.Count)
            {
                // Running past the end wraps the index to 0, and with a limit set one round is
                // used up. With CycleRemainTimes at 2, the first wrap leaves 1 and continues, and
                // the second leaves 0 and stops.
                CycleIndex = 0;
                if (State.CycleLimit)
                {
                    State.CycleRemainTimes--;
                    if (State.CycleRemainTimes <= 0)
                    {
                        State.IsCycleSendStart = false;
                        return;
                    }
                }
            }

            if (packetGroups[State.GroupSelectIndex].CycleSendList[CycleIndex].Checked)
                break;

            skipped++;
            if (skipped >= packetGroups[State.GroupSelectIndex].CycleSendList.Count)
            {
                State.IsCycleSendStart = false;
                return;
            }
            CycleIndex++;
        }

        publicType.PacketSendL1 packet = packetGroups[State.GroupSelectIndex].CycleSendList[CycleIndex];
        SendResult result = SendCanPacket(packet, packet.FD, packet.BRS, null);
        if (result != SendResult.RetOK)
        {
            switch (result)
            {
                case SendResult.RetDisconnect:
                    LogRx("设备已离线");
                    break;
                case SendResult.RetBusy:
                    LogRx(Module.eh<string>(149884977));
                    break;
                case SendResult.RetWaiting:
                    LogRx("当前通道正在发送数据");
                    break;
                case SendResult.RetTimeout:
                    LogRx(Module.ei<string>(375370450));
                    break;
                case SendResult.RetNotOpen:
                    LogRx("发送失败，设备已关闭");
                    break;
                default:
                    break;
            }
            // Any non-OK result ends the cycle, including results that fall to the default branch
            // without logging anything.
            StopCycle(null, null);
            return;
        }

        // The timer is re-armed only if the cycle is still marked as started, so a stop during the
        // send leaves it halted; the due time and the period both take this entry's Delay.
        if (State.IsCycleSendStart)
            ChangeTimer(CycleTimer, packet.Delay, packet.Delay);
        // The index advances after the send, so the next tick starts searching from the following
        // entry.
        CycleIndex++;
    }

    /// <summary>触发列表项的发送按钮点击过程。</summary>
    /// <param name="sender">触发消息的对象。</param>
    /// <param name="e">事件参数。</param>
    private void OnSendClick(object sender, System.Windows.RoutedEventArgs e)
    {
        publicType.PacketSendL1 packet = (publicType.PacketSendL1)GetDataContext((sender as System.Windows.Controls.Button));
        SendCanPacket(packet, packet.FD, packet.BRS, null);
    }
    /// <summary>触发列表项的附帧按钮点击过程。</summary>
    /// <param name="sender">触发消息的对象。</param>
    /// <param name="e">事件参数。</param>
    private void OnWinShowClick(object sender, System.Windows.RoutedEventArgs e)
    {
        publicType.PacketSendL1 packet = (publicType.PacketSendL1)GetDataContext(sender as System.Windows.Controls.Button);
        // The editor is opened only when IsWinShow is false for this packet.
        if (!packet.IsWinShow)
        {
            FieldEditorWindow editor = new FieldEditorWindow(ref packet);
            SetOwnerWindow(editor, this);
            ShowWindow(editor);
        }
    }
    #endregion

    private void ProcessPacket(publicType.PacketSendL1 packet)
    {
        // Nothing is sent for a null packet, a closed device or CAN channel, or a packet whose
        // Trigger is off.
        if (packet == null || !State.OpenStatus || !State.CANStatus || !packet.Trigger)
            return;
        SendCanPacket(packet, packet.FD, packet.BRS, null);
    }
}
