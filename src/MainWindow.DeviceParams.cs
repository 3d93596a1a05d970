/*
 * Wires the main window's CAN controls to the device: button handlers build request payloads from
 * the shared State object and pass them to SendRequest, and State flags are rolled back when a
 * send fails. Cyclic sending packs State settings and the packet sender into a send frame, then
 * starts a refresh timer and a stopwatch whose elapsed time UpdateCycleTime writes back to State.
 * LoadDeviceParams queries the device parameters one by one by name and fills combo boxes, check
 * boxes and version text; ResetParamLists clears that same data. Check box clicks write single
 * flag parameters back to the device.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

/// <summary>MainWindow 的交互逻辑</summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// cmd子事件 - 开始发送
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private unsafe void OnCycleSendClick(object sender, RoutedEventArgs e)
    {
        // Cyclic sending needs the CAN controller running; otherwise the message is shown and
        // CycleStatus is cleared so the UI does not show a cycle that never started.
        if (!State.CANStatus)
        {
            ShowMessage(Module.ek<string>(-852712122));
            State.CycleStatus = false;
            return;
        }
        publicType.msg_outsendn_struct frame = default;
        // The factor scales CycleDelay into the frame's delay unit: unit ms with CycleDelay 5
        // gives 5 × 1000 = 5000, and unit s gives 5 × 1000000 = 5000000. Any other unit keeps the
        // factor at 1.
        uint delayFactor = 1u;
        if (State.CycleUnit == publicType.DelayType.ms) delayFactor = 1000u;
        else if (State.CycleUnit == publicType.DelayType.s) delayFactor = 1000000u;
        frame.delay = State.CycleDelay * delayFactor;
        frame.datasin = State.DataSin ? (byte)1 : (byte)0;
        frame.datainc = State.DataInc ? (byte)1 : (byte)0;
        // Endless sending is encoded as a count of zero; otherwise the configured CycleCnts is
        // sent.
        frame.cnts = State.CycleAlways ? 0u : State.CycleCnts;
        frame.idinc = State.IDInc ? (byte)1 : (byte)0;
        frame.id_type = (byte)State.PacketSender.IDType;
        frame.id = State.PacketSender.ID;
        frame.can_type = (State.PacketSender.FD ? (byte)1 : (byte)0);
        frame.remote = (State.PacketSender.Remote ? (byte)1 : (byte)0);
        // A remote frame always goes out with length 0, whatever DataLen holds.
        frame.len = (State.PacketSender.Remote ? (byte)0 : State.PacketSender.DataLen);
        frame.brs = (State.PacketSender.BRS ? (byte)1 : (byte)0);
        CopyToPointer(State.PacketSender.HexByteData, 0, (IntPtr)frame.data, State.PacketSender.HexByteData.Length);
        byte[] request = StructMarshal.StructureToBytes(frame).Concat(State.PacketSender.HexByteData).ToArray();
        // If the request does not return RetOK, CycleStatus is cleared and the method returns
        // before the timer and stopwatch are touched.
        if (SendRequest(State.PacketSender, publicType.device_id_enum.DEVICE_CAN, (byte)publicType.msgid_can_out_enum.MSG_CAN_SENDN, request, null) != SendResult.RetOK)
        {
            State.CycleStatus = false;
            return;
        }
        // The refresh timer is restarted with due time 0 and period 10.
        ChangeTimer(refreshTimer, 0, 10);
        // Resetting before starting makes the elapsed time count from this run rather than adding
        // to a previous one.
        ResetStopwatch(cycleStopwatch);
        StartStopwatch(cycleStopwatch);
    }

    /// <summary>
    /// cmd子事件 - 停止发送
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnStopCycleClick(object sender, RoutedEventArgs e)
    {
        // The stop request is only sent while the device is open, but the timer and stopwatch
        // below are stopped either way, so the UI stops counting even without a device.
        if (State.OpenStatus)
        {
            SendRequest(null, publicType.device_id_enum.DEVICE_CAN, 4, null, null);
        }
        // Timeout.Infinite as the due time keeps the refresh timer from firing again.
        ChangeTimer(refreshTimer, System.Threading.Timeout.Infinite, 0);
        StopStopwatch(cycleStopwatch);
    }

    /// <summary>
    /// 定时器 - 刷新CAN运行的总耗时
    /// </summary>
    /// <param name="state"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateCycleTime(object state)
    {
        // Runs on the refresh timer's callback and stores the stopwatch's elapsed time in State as
        // a formatted string.
        State.CycleTimeSpan = GetElapsed(cycleStopwatch).ToString(Module.ei<string>(345866930));
    }

    /// <summary>
    /// cmd子事件 - CAN Start
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnStartCanClick(object sender, RoutedEventArgs e)
    {
        // Starting requires an open device; CANStatus is forced false and a message is shown
        // otherwise.
        if (!State.OpenStatus)
        {
            State.CANStatus = false;
            ShowMessage(Module.ek<string>(-1416119348));
            return;
        }
        publicType.msg_outstart_struct start = default;
        // The chosen Mode is sent as a single byte in loopback_mode.
        start.loopback_mode = (byte)State.Mode;
        byte[] request = StructMarshal.StructureToBytes(start).ToArray();
        if (SendRequest(null, publicType.device_id_enum.DEVICE_CAN, 1, request, null) != SendResult.RetOK)
        {
            // On any result other than RetOK, CANStatus is rolled back so it matches the
            // controller.
            State.CANStatus = false;
        }
    }

    /// <summary>
    /// cmd子事件 - CAN Stop
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnStopCanClick(object sender, RoutedEventArgs e)
    {
        // The stop request is sent only while the device is open; its result is ignored.
        if (State.OpenStatus)
        {
            SendRequest(null, publicType.device_id_enum.DEVICE_CAN, 2, null, null);
        }
    }

    /// <summary>
    /// 保存配置
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnSaveConfigClick(object sender, RoutedEventArgs e)
    {
        // Writes the whole current State through SettingsRegistry.
        SettingsRegistry.SaveSettings(State);
    }

    /// <summary>
    /// 根据最新的硬件信息刷新界面元素状态
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LoadDeviceParams()
    {
        // Each parameter is requested by its name, encoded with GetEncoding(). A failed request
        // leaves that control or State value as it was and moves on to the next parameter.
        if (SendRequest(baudParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.eg<string>(1212270421)), null) == SendResult.RetOK)
        {
            SetItemsSource(ModeComboBox, baudParam.EnumList);
            SetDisplayMemberPath(ModeComboBox, Module.ek<string>(-1639755632));
            SetSelectedValuePath(ModeComboBox, Module.eh<string>(-1024186126));
            // Appending four zero bytes guarantees at least four bytes from offset 0 for ToUInt32,
            // even when ParamContent is shorter or empty.
            SetSelectedValue(ModeComboBox, ToUInt32(baudParam.ParamContent.Concat(new byte[4]).ToArray(), 0));
        }
        if (SendRequest(dataBaudParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.eg<string>(-2054145639)), null) == SendResult.RetOK)
        {
            SetItemsSource(SecondaryComboBox, dataBaudParam.EnumList);
            SetDisplayMemberPath(SecondaryComboBox, Module.eg<string>(1148925016));
            SetSelectedValuePath(SecondaryComboBox, Module.ek<string>(1916246081));
            SetSelectedValue(SecondaryComboBox, ToUInt32(dataBaudParam.ParamContent.Concat(new byte[4]).ToArray(), 0));
        }
        if (SendRequest(clockParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.ej<string>(-1159884075)), null) == SendResult.RetOK)
        {
            SetItemsSource(ChannelComboBox, clockParam.EnumList);
            SetDisplayMemberPath(ChannelComboBox, Module.eg<string>(1148925016));
            SetSelectedValuePath(ChannelComboBox, Module.ei<string>(-48785412));
            SetSelectedValue(ChannelComboBox, ToUInt32(clockParam.ParamContent.Concat(new byte[4]).ToArray(), 0));
        }
        if (SendRequest(hardParam6, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.ek<string>(-1803968217)), null) == SendResult.RetOK)
        {
            // Only the byte at offset 0 of the reply decides the check box state.
            SetIsChecked(AutoScrollCheckBox, ToBoolean(hardParam6.ParamContent, 0));
        }
        if (SendRequest(brsParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.ei<string>(-209443682)), null) == SendResult.RetOK)
        {
            SetIsChecked(ShowTimestampCheckBox, ToBoolean(brsParam.ParamContent, 0));
        }
        if (SendRequest(hardParam7, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.ek<string>(-501595408)), null) == SendResult.RetOK)
        {
            SetIsChecked(FilterCheckBox, ToBoolean(hardParam7.ParamContent, 0));
        }
        if (SendRequest(dataIncParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.ek<string>(871540905)), null) == SendResult.RetOK)
        {
            SetIsChecked(EchoCheckBox, ToBoolean(dataIncParam.ParamContent, 0));
        }
        if (SendRequest(canFdClkParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.ei<string>(-2108775544)), null) == SendResult.RetOK)
        {
            // One clock value is shared by both custom timing sets, CAN and CAN FD.
            uint clock = ToUInt32(canFdClkParam.ParamContent.ToArray(), 0);
            State.CANCustom.CANFDClk = clock;
            State.FDCustom.CANFDClk = clock;
        }
        // The length check guards the reads below: a bool at offset 0 and four UInt16 values at
        // offsets 2, 4, 6 and 8, which end at byte 9, so 10 bytes are needed.
        if (SendRequest(canParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.eg<string>(-782462313)), null) == SendResult.RetOK && canParam.ParamContent.Length >= 10)
        {
            State.CANCustom.Enable = ToBoolean(canParam.ParamContent, 0);
            State.CANCustom.Prescal = ToUInt16(canParam.ParamContent, 2);
            State.CANCustom.Sjw = ToUInt16(canParam.ParamContent, 4);
            State.CANCustom.Seg1 = ToUInt16(canParam.ParamContent, 6);
            State.CANCustom.Seg2 = ToUInt16(canParam.ParamContent, 8);
        }
        // Same layout and 10-byte minimum as the CAN timing block, stored in FDCustom instead.
        if (SendRequest(fdParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.eg<string>(-1084790710)), null) == SendResult.RetOK && fdParam.ParamContent.Length >= 10)
        {
            State.FDCustom.Enable = ToBoolean(fdParam.ParamContent, 0);
            State.FDCustom.Prescal = ToUInt16(fdParam.ParamContent, 2);
            State.FDCustom.Sjw = ToUInt16(fdParam.ParamContent, 4);
            State.FDCustom.Seg1 = ToUInt16(fdParam.ParamContent, 6);
            State.FDCustom.Seg2 = ToUInt16(fdParam.ParamContent, 8);
        }
        if (SendRequest(bootParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.eh<string>(980058422)), null) == SendResult.RetOK)
        {
            ApplyBootParam(bootParam.ParamContent.ToArray());
        }
        // One HardParam object is reused for three version queries; each successful reply replaces
        // ParamContent before it is read.
        publicType.HardParam hardParam = new publicType.HardParam();
        if (SendRequest(hardParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.eh<string>(1095448764)), null) == SendResult.RetOK)
        {
            // The reply is decoded to a string, and one text fragment is removed before the result
            // is stored as HardVersion.
            State.HardVersion = ReplaceText(GetString(GetEncoding(), hardParam.ParamContent), Module.eg<string>(510459363), "");
        }
        if (SendRequest(hardParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.ei<string>(-1818996612)), null) == SendResult.RetOK)
        {
            State.BootVersion = ReplaceText(GetString(GetEncoding(), hardParam.ParamContent), Module.eg<string>(510459363), "");
        }
        if (SendRequest(hardParam, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_GET_PARAM, GetBytes(GetEncoding(), Module.ei<string>(-1556093066)), null) == SendResult.RetOK)
        {
            State.FirmVersion = ReplaceText(GetString(GetEncoding(), hardParam.ParamContent), Module.eh<string>(984605158), "");
        }
        // An empty firmware version skips the upgrade check. Both comparisons against
        // FirmVersionUpgrade must hold before the about window is shown.
        if (NotEqualStrings(State.FirmVersion, "")
            && Lengths.IsNewerVersion(State.FirmVersion, State.FirmVersionUpgrade)
            && Lengths.IsNewerVersion(State.FirmVersionNotNotice, State.FirmVersionUpgrade))
        {
            // Called with null sender and arguments, since no UI event triggers it here.
            ShowAboutWindow(null, null);
        }
        // Reading from UsbEp3 begins only after all parameter requests above have been made.
        StartReading(UsbEndpoint.UsbEp3);
    }

    /// <summary>
    /// 清理界面元素信息
    /// </summary>
    private void ResetParamLists()
    {
        // Clearing the enum lists empties the combo boxes bound to them, so options from a
        // previous device do not remain.
        hardParam1.EnumList.Clear();
        hardParam2.EnumList.Clear();
        baudParam.EnumList.Clear();
        dataBaudParam.EnumList.Clear();
        clockParam.EnumList.Clear();
        State.ImportList.Clear();
        // Versions are emptied so the firmware upgrade check in LoadDeviceParams sees no version
        // until a new one is read.
        State.HardVersion = "";
        State.FirmVersion = "";
        State.BootVersion = "";
        SetIsChecked(ShowTimestampCheckBox, false);
        SetIsChecked(AutoScrollCheckBox, false);
        SetIsChecked(FilterCheckBox, false);
        SetIsChecked(EchoCheckBox, false);
        // Disabling both custom timing sets matches the zeroed check boxes above.
        State.CANCustom.Enable = false;
        State.FDCustom.Enable = false;
    }

    /// <summary>
    /// 控制器使能参数设置
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSetFlagsClick(object sender, RoutedEventArgs e)
    {
        // With no open device, clicks change only the local check box and nothing is sent.
        if (!State.OpenStatus)
        {
            return;
        }
        // The clicked check box is identified by its element name; a name that matches none of the
        // four branches sends nothing.
        string name = GetElementName((CheckBox)sender);
        if (StringsEqual(name, Module.eg<string>(978658624)))
        {
            byte[] flag = new byte[1];
            // Only true maps to 1; unchecked and an indeterminate (null) state both send 0.
            flag[0] = (byte)(GetIsChecked(AutoScrollCheckBox) == true ? 1 : 0);
            // The payload is the encoded parameter name followed by one flag byte; the SET_PARAM
            // result is ignored.
            byte[] request = GetBytes(GetEncoding(), Module.ei<string>(1397481114)).Concat(flag).ToArray();
            SendRequest(null, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_SET_PARAM, request, null);
        }
        else if (StringsEqual(name, Module.ei<string>(182283503)))
        {
            byte[] flag = new byte[1];
            flag[0] = (byte)(GetIsChecked(ShowTimestampCheckBox) == true ? 1 : 0);
            // Same name-plus-flag-byte layout for this parameter.
            byte[] request = GetBytes(GetEncoding(), Module.eh<string>(1601340808)).Concat(flag).ToArray();
            SendRequest(null, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_SET_PARAM, request, null);
        }
        else if (StringsEqual(name, Module.eg<string>(-1561534597)))
        {
            byte[] flag = new byte[1];
            flag[0] = (byte)(GetIsChecked(FilterCheckBox) == true ? 1 : 0);
            // Same layout; the flag comes from FilterCheckBox.
            byte[] request = GetBytes(GetEncoding(), Module.eg<string>(367654968)).Concat(flag).ToArray();
            SendRequest(null, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_SET_PARAM, request, null);
        }
        else if (StringsEqual(name, Module.eg<string>(-532983361)))
        {
            byte[] flag = new byte[1];
            flag[0] = (byte)(GetIsChecked(EchoCheckBox) == true ? 1 : 0);
            // Same layout; the flag comes from EchoCheckBox.
            byte[] request = GetBytes(GetEncoding(), Module.eg<string>(1093877807)).Concat(flag).ToArray();
            SendRequest(null, publicType.device_id_enum.DEVICE_COMMON, (byte)publicType.msgid_common_out_enum.MSG_COMMON_OUT_SET_PARAM, request, null);
        }
    }
}
