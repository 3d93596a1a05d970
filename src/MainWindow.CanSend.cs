using System;
using System.Linq;
using System.Windows.Controls;
using publicType;

public partial class MainWindow
{
    #region ComBox 已经下载参数选择
    void OnDeviceSelectionChanged(object b, SelectionChangedEventArgs e)
    {
        // SelectedIndex is -1 when the selection is cleared, and nothing is sent then.
        if (GetCount(GetAddedItems(e)) != 0 && ((ComboBox)b).SelectedIndex >= 0)
        {
            byte[] by;
            string value;
            value = GetElementName((ComboBox)b);
            if (StringsEqual(value, Module.eg<string>(134043171)))
            {
                byte[] byte_value;
                by = new byte[hardParam3.ParamDesc.param_contentsize];
                byte_value = ToByteArray((uint)GetSelectedValue(ModeComboBox));
                int i;
                int length;
                length = by.Length;
                // Fits the value to the parameter's fixed size. Missing bytes are zero-filled and
                // extra bytes are dropped.
                for (i = 0; i < length; i++)
                {
                    if (i < byte_value.Length)
                    {
                        by[i] = byte_value[i];
                    }
                    else
                    {
                        by[i] = 0;
                    }
                }
                byte[] newArray = GetBytes(GetEncoding(), Module.eh<string>(1348963128))
                                 .Concat(by)
                                 .ToArray();
                SendRequest(null, device_id_enum.DEVICE_COMMON, 2, newArray, null);
                // Each change sends only the one matching parameter.
                return;
            }
            if (StringsEqual(value, Module.eg<string>(-470613623)))
            {
                byte[] byte_value;
                by = new byte[dataBaudParam.ParamDesc.param_contentsize];
                byte_value = ToByteArray((uint)GetSelectedValue(SecondaryComboBox));
                int j;
                int length2;
                length2 = by.Length;
                for (j = 0; j < length2; j++)
                {
                    if (j < byte_value.Length)
                    {
                        by[j] = byte_value[j];
                    }
                    else
                    {
                        by[j] = 0;
                    }
                }
                byte[] newArray2 = GetBytes(GetEncoding(), Module.ej<string>(1780940497))
                                  .Concat(by)
                                  .ToArray();
                SendRequest(null, device_id_enum.DEVICE_COMMON, 2, newArray2, null);
                return;
            }
            if (StringsEqual(value, Module.eg<string>(-772942020)))
            {
                byte[] byte_value;
                by = new byte[clockParam.ParamDesc.param_contentsize];
                byte_value = ToByteArray((uint)GetSelectedValue(ChannelComboBox));
                int k;
                int length3;
                length3 = by.Length;
                for (k = 0; k < length3; k++)
                {
                    if (k < byte_value.Length)
                    {
                        by[k] = byte_value[k];
                    }
                    else
                    {
                        by[k] = 0;
                    }
                }
                byte[] newArray3 = GetBytes(GetEncoding(), Module.ek<string>(-677153765))
                                  .Concat(by)
                                  .ToArray();
                SendRequest(null, device_id_enum.DEVICE_COMMON, 2, newArray3, null);
            }
        }
    }
    #endregion

    #region 以Hex帧发送CAN
    /// <summary>
    /// CAN发送
    /// </summary>
    /// <param name="b">发送缓冲区</param>
    /// <param name="e">CAN 类型（写入 can_type）</param>
    /// <param name="s">BRS 位速率切换</param>
    /// <param name="t">所属分组</param>
    /// <returns>返回发送状态</returns>
    public unsafe SendResult SendCanPacket(PacketSendL1 b, bool e, bool s, PacketGroupL0 t = null)
    {
        // Nothing is sent and no counter advances while CAN is not open.
        if (!State.CANStatus)
        {
            ShowMessage(Module.ei<string>(-1392509639));
            return SendResult.RetNotOpen;
        }
        msg_outsend_struct msg_outsend_struct = default(msg_outsend_struct);
        msg_outsend_struct.id = b.ID;
        msg_outsend_struct.id_type = (byte)b.IDType;
        msg_outsend_struct.can_type = (byte)(e ? 1 : 0);
        msg_outsend_struct.remote = (byte)(b.Remote ? 1 : 0);
        // Remote frames carry no data, so their length is always 0 whatever DataLen holds.
        msg_outsend_struct.len = (b.Remote ? ((byte)0) : b.DataLen);
        msg_outsend_struct.brs = (byte)(s ? 1 : 0);
        CopyToPointer(b.HexByteData, 0, (IntPtr)msg_outsend_struct.data, b.HexByteData.Length);
        byte[] array2 = StructMarshal.StructureToBytes(msg_outsend_struct)
                         .Concat(b.HexByteData)
                         .ToArray();
        b.Shine = true;
        SendResult result = SendRequest(b, device_id_enum.DEVICE_CAN, 0, array2, t);
        // Counters advance only for enabled packets. They advance after SendRequest, so this frame
        // carries the current value and the next send carries the incremented one.
        if (!b.Enable)
        {
            return result;
        }
        byte[] array = default(byte[]);
        using (var enumerator = b.hexFieldContent.GetEnumerator())
        {
            HexFieldContentL2 current = default;
            while (MoveNextEntry(enumerator))
            {
                current = enumerator.Current;
                // Only fields with HexType 0 advance; all others keep their data.
                if (current.HexType != 0)
                {
                    continue;
                }
                array = current.HexData;
                // Big-endian counters are reversed before the increment and reversed back after
                // it, so the stored field keeps its original byte order.
                if (current.HasBigEndian && current.IsBigEndian)
                {
                    array = array.Reverse().ToArray();
                }
                array = array.Concat(new byte[4]).ToArray();
                // Four zero bytes are appended so ToUInt32 always has bytes to read from offset 0, even
                // for a counter shorter than four bytes. Take(CntLimit) cuts the result back to
                // the field's width, so the count wraps within that width.
                array = ToByteArray(ToUInt32(array, 0) + 1u).Take((int)current.CntLimit).ToArray();
                if (current.HasBigEndian && current.IsBigEndian)
                {
                    array = array.Reverse().ToArray();
                }
                current.HexData = array;
            }
        }
        return result;
    }
    #endregion
}
