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
    /// <param name="b"></param>
    /// <param name="e"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private unsafe void OnCycleSendClick(object b, RoutedEventArgs e)
    {
        // Cyclic sending needs the CAN bus started first. Clearing CycleStatus returns the toggle
        // to off, so the UI does not show a send that never began.
        if (!State.CANStatus)
        {
            ShowMessage(Module.ek<string>(-852712122));
            State.CycleStatus = false;
            return;
        }
        publicType.msg_outsendn_struct s = default;
        uint t = 1u;
        // The delay unit is a thousandth of a millisecond: other units use factor 1, milliseconds
        // 1000 and seconds 1000000. For example, 5 s gives a delay of 5000000.
        if (State.CycleUnit == publicType.DelayType.ms) t = 1000u;
        else if (State.CycleUnit == publicType.DelayType.s) t = 1000000u;
        s.delay = State.CycleDelay * t;
        s.datasin = State.DataSin ? (byte)1 : (byte)0;
        s.datainc = State.DataInc ? (byte)1 : (byte)0;
        // A count of 0 tells the device to repeat without limit. Otherwise CycleCnts sets how many
        // frames are sent.
        s.cnts = State.CycleAlways ? 0u : State.CycleCnts;
        s.idinc = State.IDInc ? (byte)1 : (byte)0;
        s.id_type = (byte)State.PacketSender.IDType;
        s.id = State.PacketSender.ID;
        s.can_type = (State.PacketSender.FD ? (byte)1 : (byte)0);
        s.remote = (State.PacketSender.Remote ? (byte)1 : (byte)0);
        // A remote frame carries no data bytes, so its length is forced to 0 whatever DataLen
        // says.
        s.len = (State.PacketSender.Remote ? (byte)0 : State.PacketSender.DataLen);
        s.brs = (State.PacketSender.BRS ? (byte)1 : (byte)0);
        // The payload is copied into the fixed data buffer inside the struct.
        CopyToPointer(State.PacketSender.HexByteData, 0, (IntPtr)s.data, State.PacketSender.HexByteData.Length);
        // The request body is the struct followed by the same payload bytes again. Both copies
        // come from HexByteData.
        byte[] v = StructMarshal.StructureToBytes(s).Concat(State.PacketSender.HexByteData).ToArray();
        // Command 3 on the CAN device starts cyclic sending. On failure the toggle is reset and
        // the timer and stopwatch are left untouched.
        if (SendRequest(State.PacketSender, publicType.device_id_enum.DEVICE_CAN, (byte)3, v, null) != SendResult.RetOK)
        {
            State.CycleStatus = false;
            return;
        }
        // Arguments 0 and 10 start the elapsed-time refresh. Stopping later passes -1 and 0.
        ChangeTimer(refreshTimer, 0, 10);
        // Resetting before starting makes the displayed time count from this send only, not add to
        // earlier runs.
        ResetStopwatch(cycleStopwatch);
        StartStopwatch(cycleStopwatch);
    }

    /// <summary>
    /// cmd子事件 - 停止发送
    /// </summary>
    /// <param name="b"></param>
    /// <param name="e"></param>
    private void OnStopCycleClick(object b, RoutedEventArgs e)
    {
        // The stop command needs an open device. The timer and stopwatch below stop either way, so
        // the display never keeps counting after the device is gone.
        if (State.OpenStatus)
        {
            SendRequest(null, publicType.device_id_enum.DEVICE_CAN, (byte)4, null, null);
        }
        ChangeTimer(refreshTimer, -1, 0);
        // The stopwatch is stopped but not reset, so the last run time stays shown.
        StopStopwatch(cycleStopwatch);
    }

    /// <summary>
    /// 定时器 - 刷新CAN运行的总耗时
    /// </summary>
    /// <param name="b"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateCycleTime(object b)
    {
        State.CycleTimeSpan = GetElapsed(cycleStopwatch).ToString(Module.ei<string>(345866930));
    }

    /// <summary>
    /// cmd子事件 - CAN Start
    /// </summary>
    /// <param name="b"></param>
    /// <param name="e"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnStartLoopbackClick(object b, RoutedEventArgs e)
    {
        // Starting CAN needs an open device. Clearing CANStatus puts the toggle back.
        if (!State.OpenStatus)
        {
            State.CANStatus = false;
            ShowMessage(Module.ek<string>(-1416119348));
            return;
        }
        publicType.msg_outstart_struct s = default;
        s.loopback_mode = (byte)State.Mode;
        byte[] t = StructMarshal.StructureToBytes(s).ToArray();
        // Command 1 on the CAN device starts the bus. It sends only the loopback mode taken from
        // State.Mode.
        if (SendRequest(null, publicType.device_id_enum.DEVICE_CAN, (byte)1, t, null) != SendResult.RetOK)
        {
            State.CANStatus = false;
        }
    }

    /// <summary>
    /// cmd子事件 - CAN Stop
    /// </summary>
    /// <param name="b"></param>
    /// <param name="e"></param>
    private void OnResetCanClick(object b, RoutedEventArgs e)
    {
        if (State.OpenStatus)
        {
            SendRequest(null, publicType.device_id_enum.DEVICE_CAN, (byte)2, null, null);
        }
    }

    /// <summary>
    /// 保存配置
    /// </summary>
    /// <param name="b"></param>
    /// <param name="e"></param>
    private void OnSaveConfigClick(object b, RoutedEventArgs e)
    {
        SettingsRegistry.SaveSettings(State);
    }

    /// <summary>
    /// 根据最新的硬件信息刷新界面元素状态
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LoadDeviceParams()
    {
        // Each parameter is queried by name with command 1. A failed query leaves that control
        // unchanged and the rest still run.
        if (SendRequest(hardParam3, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.eg<string>(1212270421)), null) == SendResult.RetOK)
        {
            SetItemsSource(ModeComboBox, hardParam3.EnumList);
            SetDisplayMemberPath(ModeComboBox, Module.ek<string>(-1639755632));
            SetSelectedValuePath(ModeComboBox, Module.eh<string>(-1024186126));
            // Four zero bytes are appended so content shorter than four bytes can still be read as
            // a 32-bit value. The missing bytes count as zero.
            uint s = ToUInt32(hardParam3.ParamContent.Concat(new byte[4]).ToArray(), 0);
            SetSelectedValue(ModeComboBox, s);
        }
        if (SendRequest(dataBaudParam, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.eg<string>(-2054145639)), null) == SendResult.RetOK)
        {
            SetItemsSource(SecondaryComboBox, dataBaudParam.EnumList);
            SetDisplayMemberPath(SecondaryComboBox, Module.eg<string>(1148925016));
            SetSelectedValuePath(SecondaryComboBox, Module.ek<string>(1916246081));
            uint s2 = ToUInt32(dataBaudParam.ParamContent.Concat(new byte[4]).ToArray(), 0);
            SetSelectedValue(SecondaryComboBox, s2);
        }
        if (SendRequest(clockParam, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.ej<string>(-1159884075)), null) == SendResult.RetOK)
        {
            SetItemsSource(ChannelComboBox, clockParam.EnumList);
            SetDisplayMemberPath(ChannelComboBox, Module.eg<string>(1148925016));
            SetSelectedValuePath(ChannelComboBox, Module.ei<string>(-48785412));
            uint s3 = ToUInt32(clockParam.ParamContent.Concat(new byte[4]).ToArray(), 0);
            SetSelectedValue(ChannelComboBox, s3);
        }
        if (SendRequest(hardParam6, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.ek<string>(-1803968217)), null) == SendResult.RetOK)
        {
            bool s4 = ToBoolean(hardParam6.ParamContent, 0);
            SetIsChecked(AutoScrollCheckBox, s4);
        }
        if (SendRequest(brsParam, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.ei<string>(-209443682)), null) == SendResult.RetOK)
        {
            bool s5 = ToBoolean(brsParam.ParamContent, 0);
            SetIsChecked(ShowTimestampCheckBox, s5);
        }
        if (SendRequest(hardParam7, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.ek<string>(-501595408)), null) == SendResult.RetOK)
        {
            bool s6 = ToBoolean(hardParam7.ParamContent, 0);
            SetIsChecked(FilterCheckBox, s6);
        }
        if (SendRequest(dataIncParam, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.ek<string>(871540905)), null) == SendResult.RetOK)
        {
            bool s7 = ToBoolean(dataIncParam.ParamContent, 0);
            SetIsChecked(EchoCheckBox, s7);
        }
        if (SendRequest(canFdClkParam, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.ei<string>(-2108775544)), null) == SendResult.RetOK)
        {
            // There is no padding here, so this content must hold at least four bytes to be read.
            uint s8 = ToUInt32(canFdClkParam.ParamContent.ToArray(), 0);
            State.CANCustom.CANFDClk = s8;
            State.FDCustom.CANFDClk = s8;
        }
        // The length check covers offsets 0 to 9: the flag at 0, then four 16-bit fields from
        // offset 2. Byte 1 is not read.
        if (SendRequest(canParam, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.eg<string>(-782462313)), null) == SendResult.RetOK && canParam.ParamContent.Length >= 10)
        {
            State.CANCustom.Enable = ToBoolean(canParam.ParamContent, 0);
            State.CANCustom.Prescal = ToUInt16(canParam.ParamContent, 2);
            State.CANCustom.Sjw = ToUInt16(canParam.ParamContent, 4);
            State.CANCustom.Seg1 = ToUInt16(canParam.ParamContent, 6);
            State.CANCustom.Seg2 = ToUInt16(canParam.ParamContent, 8);
        }
        if (SendRequest(fdParam, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.eg<string>(-1084790710)), null) == SendResult.RetOK && fdParam.ParamContent.Length >= 10)
        {
            State.FDCustom.Enable = ToBoolean(fdParam.ParamContent, 0);
            State.FDCustom.Prescal = ToUInt16(fdParam.ParamContent, 2);
            State.FDCustom.Sjw = ToUInt16(fdParam.ParamContent, 4);
            State.FDCustom.Seg1 = ToUInt16(fdParam.ParamContent, 6);
            State.FDCustom.Seg2 = ToUInt16(fdParam.ParamContent, 8);
        }
        if (SendRequest(bootParam, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.eh<string>(980058422)), null) == SendResult.RetOK)
        {
            byte[] s9 = bootParam.ParamContent.ToArray();
            ApplyBootParam(s9);
        }
        // One HardParam instance serves the three version queries that follow.
        publicType.HardParam hardParam = new publicType.HardParam();
        if (SendRequest(hardParam, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.eh<string>(1095448764)), null) == SendResult.RetOK)
        {
            State.HardVersion = ReplaceText(GetString(GetEncoding(), hardParam.ParamContent), Module.eg<string>(510459363), "");
        }
        if (SendRequest(hardParam, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.ei<string>(-1818996612)), null) == SendResult.RetOK)
        {
            State.BootVersion = ReplaceText(GetString(GetEncoding(), hardParam.ParamContent), Module.eg<string>(510459363), "");
        }
        if (SendRequest(hardParam, publicType.device_id_enum.DEVICE_COMMON, (byte)1, GetBytes(GetEncoding(), Module.ei<string>(-1556093066)), null) == SendResult.RetOK)
        {
            State.FirmVersion = ReplaceText(GetString(GetEncoding(), hardParam.ParamContent), Module.eh<string>(984605158), "");
        }
        // An empty firmware version skips the upgrade check. Both comparisons against
        // FirmVersionUpgrade must hold before other windows are closed.
        if (NotEqualStrings(State.FirmVersion, "")
            && Lengths.IsNewerVersion(State.FirmVersion, State.FirmVersionUpgrade)
            && Lengths.IsNewerVersion(State.FirmVersionNotNotice, State.FirmVersionUpgrade))
        {
            CloseOtherWindows(null, null);
        }
        // Endpoint reading starts only after every parameter request above has run.
        StartReading(UsbEndpoint.UsbEp3);
    }

    /// <summary>
    /// 清理界面元素信息
    /// </summary>
    private void ResetParamLists()
    {
        // hardParam1 and hardParam2 are cleared here although LoadDeviceParams does not fill them.
        hardParam1.EnumList.Clear();
        hardParam2.EnumList.Clear();
        hardParam3.EnumList.Clear();
        dataBaudParam.EnumList.Clear();
        clockParam.EnumList.Clear();
        State.ImportList.Clear();
        State.HardVersion = "";
        State.FirmVersion = "";
        State.BootVersion = "";
        SetIsChecked(ShowTimestampCheckBox, false);
        SetIsChecked(AutoScrollCheckBox, false);
        SetIsChecked(FilterCheckBox, false);
        SetIsChecked(EchoCheckBox, false);
        State.CANCustom.Enable = false;
        State.FDCustom.Enable = false;
    }

    /// <summary>
    /// 控制器使能参数设置
    /// </summary>
    /// <param name="b"></param>
    /// <param name="e"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSetFlagsClick(object b, RoutedEventArgs e)
    {
        // When the device is closed the checkbox keeps its new state, but nothing is sent to the
        // device.
        if (!State.OpenStatus)
        {
            return;
        }
        // The sender must be a CheckBox, or the cast throws. Its element name selects which flag
        // is written.
        string s = GetElementName((CheckBox)b);
        if (StringsEqual(s, Module.eg<string>(978658624)))
        {
            // Command 2 writes a parameter: its name bytes followed by one byte, 1 for checked and
            // 0 otherwise.
            byte[] t = new byte[1];
            t[0] = (byte)(GetIsChecked(AutoScrollCheckBox) == true ? 1 : 0);
            byte[] v = GetBytes(GetEncoding(), Module.ei<string>(1397481114)).Concat(t).ToArray();
            SendRequest(null, publicType.device_id_enum.DEVICE_COMMON, (byte)2, v, null);
        }
        else if (StringsEqual(s, Module.ei<string>(182283503)))
        {
            byte[] t2 = new byte[1];
            t2[0] = (byte)(GetIsChecked(ShowTimestampCheckBox) == true ? 1 : 0);
            byte[] v = GetBytes(GetEncoding(), Module.eh<string>(1601340808)).Concat(t2).ToArray();
            SendRequest(null, publicType.device_id_enum.DEVICE_COMMON, (byte)2, v, null);
        }
        else if (StringsEqual(s, Module.eg<string>(-1561534597)))
        {
            byte[] t3 = new byte[1];
            t3[0] = (byte)(GetIsChecked(FilterCheckBox) == true ? 1 : 0);
            byte[] w = GetBytes(GetEncoding(), Module.eg<string>(367654968)).Concat(t3).ToArray();
            SendRequest(null, publicType.device_id_enum.DEVICE_COMMON, (byte)2, w, null);
        }
        else if (StringsEqual(s, Module.eg<string>(-532983361)))
        {
            byte[] t4 = new byte[1];
            t4[0] = (byte)(GetIsChecked(EchoCheckBox) == true ? 1 : 0);
            byte[] v = GetBytes(GetEncoding(), Module.eg<string>(1093877807)).Concat(t4).ToArray();
            SendRequest(null, publicType.device_id_enum.DEVICE_COMMON, (byte)2, v, null);
        }
    }
}
