/*
 * Handles two user actions on the main window. When a parameter combo box gets a new selection, it
 * builds a set-parameter request and sends it to the common device. The request is a name, fetched
 * from Module and encoded, followed by the selected value's bytes sized to that parameter's
 * content size. SendCanPacket checks that CAN is open and builds a frame from a packet. It sends
 * the frame, and for enabled packets it then advances each unfixed hex field as a counter, so the
 * next send carries the next value.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using publicType;

public partial class MainWindow
{
    #region ComBox 已经下载参数选择
    void OnDeviceSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Runs only when the event added an item and a real index is selected, so an event that
        // only clears the selection sends nothing.
        if (GetCount(GetAddedItems(e)) != 0 && ((ComboBox)sender).SelectedIndex >= 0)
        {
            byte[] content;
            string value;
            // The sender's element name picks the branch. Each branch has the same shape but uses
            // its own parameter descriptor and its own source combo box.
            value = GetElementName((ComboBox)sender);
            if (StringsEqual(value, Module.eg<string>(134043171)))
            {
                byte[] byte_value;
                // The buffer length comes from the parameter descriptor, not from the value. The
                // loop copies the value's bytes up to that length, drops any extra bytes, and
                // zero-fills the rest.
                content = new byte[baudParam.ParamDesc.param_contentsize];
                byte_value = ToByteArray((uint)GetSelectedValue(ModeComboBox));
                int i;
                int length;
                length = content.Length;
                for (i = 0; i < length; i++)
                {
                    if (i < byte_value.Length)
                    {
                        content[i] = byte_value[i];
                    }
                    else
                    {
                        content[i] = 0;
                    }
                }
                // The request is the encoded name bytes with the fixed-size content right after
                // them. It is sent with no packet and no group.
                byte[] request = GetBytes(GetEncoding(), Module.eh<string>(1348963128))
                                 .Concat(content)
                                 .ToArray();
                SendRequest(null, device_id_enum.DEVICE_COMMON, (byte)msgid_common_out_enum.MSG_COMMON_OUT_SET_PARAM, request, null);
                // Returning here stops the later name comparisons from running.
                return;
            }
            if (StringsEqual(value, Module.eg<string>(-470613623)))
            {
                byte[] byte_value;
                content = new byte[dataBaudParam.ParamDesc.param_contentsize];
                byte_value = ToByteArray((uint)GetSelectedValue(SecondaryComboBox));
                int j;
                int length2;
                length2 = content.Length;
                for (j = 0; j < length2; j++)
                {
                    if (j < byte_value.Length)
                    {
                        content[j] = byte_value[j];
                    }
                    else
                    {
                        content[j] = 0;
                    }
                }
                byte[] request = GetBytes(GetEncoding(), Module.ej<string>(1780940497))
                                  .Concat(content)
                                  .ToArray();
                SendRequest(null, device_id_enum.DEVICE_COMMON, (byte)msgid_common_out_enum.MSG_COMMON_OUT_SET_PARAM, request, null);
                return;
            }
            if (StringsEqual(value, Module.eg<string>(-772942020)))
            {
                byte[] byte_value;
                content = new byte[clockParam.ParamDesc.param_contentsize];
                byte_value = ToByteArray((uint)GetSelectedValue(ChannelComboBox));
                int k;
                int length3;
                length3 = content.Length;
                for (k = 0; k < length3; k++)
                {
                    if (k < byte_value.Length)
                    {
                        content[k] = byte_value[k];
                    }
                    else
                    {
                        content[k] = 0;
                    }
                }
                byte[] request = GetBytes(GetEncoding(), Module.ek<string>(-677153765))
                                  .Concat(content)
                                  .ToArray();
                SendRequest(null, device_id_enum.DEVICE_COMMON, (byte)msgid_common_out_enum.MSG_COMMON_OUT_SET_PARAM, request, null);
            }
        }
    }
    #endregion

    #region 以Hex帧发送CAN
    /// <summary>
    /// CAN发送
    /// </summary>
    /// <param name="packet">发送缓冲区</param>
    /// <param name="fd">CAN 类型（写入 can_type）</param>
    /// <param name="brs">BRS 位速率切换</param>
    /// <param name="group">所属分组</param>
    /// <returns>返回发送状态</returns>
    public unsafe SendResult SendCanPacket(PacketSendL1 packet, bool fd, bool brs, PacketGroupL0 group = null)
    {
        // When CAN is not open, a message is shown and RetNotOpen is returned before any frame is
        // built or any counter moves.
        if (!State.CANStatus)
        {
            ShowMessage(Module.ei<string>(-1392509639));
            return SendResult.RetNotOpen;
        }
        msg_outsend_struct frame = default(msg_outsend_struct);
        frame.id = packet.ID;
        frame.id_type = (byte)packet.IDType;
        frame.can_type = (byte)(fd ? 1 : 0);
        frame.remote = (byte)(packet.Remote ? 1 : 0);
        // A remote frame always carries length 0, whatever DataLen holds.
        frame.len = (packet.Remote ? ((byte)0) : packet.DataLen);
        frame.brs = (byte)(brs ? 1 : 0);
        // The data bytes go into the struct's fixed buffer. The payload then holds the marshalled
        // struct with the same data bytes added after it.
        CopyToPointer(packet.HexByteData, 0, (IntPtr)frame.data, packet.HexByteData.Length);
        byte[] payload = StructMarshal.StructureToBytes(frame)
                         .Concat(packet.HexByteData)
                         .ToArray();
        // Shine is set before the send, whatever the send returns.
        packet.Shine = true;
        SendResult result = SendRequest(packet, device_id_enum.DEVICE_CAN, (byte)msgid_can_out_enum.MSG_CAN_SEND, payload, group);
        // Counters advance only for enabled packets. They advance after any send result, failures
        // included.
        if (!packet.Enable)
        {
            return result;
        }
        byte[] counter = default(byte[]);
        // The using block disposes the enumerator even if a step throws.
        using (var enumerator = packet.hexFieldContent.GetEnumerator())
        {
            HexFieldContentL2 current = default;
            while (MoveNextEntry(enumerator))
            {
                current = enumerator.Current;
                // Only FIELD_UNFIXED fields act as counters. All other fields keep their bytes.
                if (current.HexType != HexFieldRangeInHexDef.FIELD_UNFIXED)
                {
                    continue;
                }
                counter = current.HexData;
                // Big-endian fields are reversed before the arithmetic and reversed back at the
                // second check. Example, if the conversions read and write the low byte first:
                // {0x00,0xFF} becomes {0xFF,0x00}, which reads as 255. Adding 1 gives 256, kept as
                // {0x00,0x01}, and stored as {0x01,0x00}.
                if (current.HasBigEndian && current.IsBigEndian)
                {
                    counter = counter.Reverse().ToArray();
                }
                counter = counter.Concat(new byte[4]).ToArray();
                // Four zero bytes are appended so ToUInt32 always has bytes to read from offset 0, even
                // for a counter shorter than four bytes. Take(CntLimit) cuts the result back to
                // the field's width, so the count wraps within that width.
                counter = ToByteArray(ToUInt32(counter, 0) + 1u).Take(current.CntLimit).ToArray();
                if (current.HasBigEndian && current.IsBigEndian)
                {
                    counter = counter.Reverse().ToArray();
                }
                // The new bytes are assigned to the field, so the next SendCanPacket call sends
                // the advanced value.
                current.HexData = counter;
            }
        }
        return result;
    }
    #endregion
}
