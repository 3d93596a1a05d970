/*
 * Turns a stream of received bytes into device frames and sends a custom CAN bit-timing setup to
 * the device. ParseReceivedFrames loops forever: it waits on receiveDoneEvent, takes bytes from
 * receiveQueue under a lock and advances a state machine held in frameFlag. Bytes collect in
 * byteList until a CRC8 byte closes the frame; a valid frame then updates State, the log or the
 * selected packet group. Because frameFlag, byteList and the decoded header live outside the inner
 * loop, one frame may span several wake-ups. WriteCustomCanConfig edits the timing in a dialog,
 * sends it as a SET_CAN_MOD command and keeps a copy only when the send returns RetOK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using publicType;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// Never returns, because it blocks on receiveDoneEvent and then loops forever, so calling it
    /// on the UI thread would stall that thread for good.
    /// </summary>
    private void ParseReceivedFrames()
    {
        // Declared outside both loops so the header decoded in state 2 is still there when later
        // bytes reach states 3 and 4, even across wake-ups.
        msg_inrecv_struct recv = default(msg_inrecv_struct);
        byte dataLen = 0;
        byte tmpc;
        string tt;
        int id;
        FDErrTypeDef errType;
        byte status;
        ushort txCount;

        // One instance is reused for every data frame, and its fields are overwritten each time a
        // frame passes its checksum.
        PacketRecvReal tmprawdata = new PacketRecvReal();

        while (true)
        {
            receiveDoneEvent.WaitOne();
            // The event is reset before the queue is drained, so a signal raised while draining
            // wakes the loop again and is not lost.
            receiveDoneEvent.Reset();

            while (receiveQueue.Count != 0)
            {
                lock (receiveQueue)
                {
                    tmpc = receiveQueue.Dequeue();
                }

                // States are 0 for the start marker and 1 for the type byte. Then 2 to 4 handle a
                // data frame, 10 to 12 error counters, 20 to 21 error types, 30 to 31 bus status,
                // 40 to 46 rates and load, 50 a cycle stop, and 60 to 62 a transmit count.
                switch (frameFlag)
                {
                    case 0:
                        // Bytes that arrive before a start marker are dropped without being
                        // stored.
                        if (tmpc == startMarker)
                        {
                            byteList.Add(tmpc);
                            frameFlag = 1;
                        }
                        break;
                    case 1:
                        // A type byte outside allowedBytes abandons the frame. An allowed byte
                        // that matches none of 0xAA to 0xB0 is stored but leaves frameFlag at 1,
                        // so the next byte is tested as a type byte too.
                        if (!allowedBytes.Contains(tmpc))
                        {
                            ResetFrameState();
                            break;
                        }
                        byteList.Add(tmpc);
                        if (tmpc == 0xAA)
                        {
                            frameFlag = 2;
                        }
                        else if (tmpc == 0xAB)
                        {
                            frameFlag = 10;
                        }
                        else if (tmpc == 0xAC)
                        {
                            frameFlag = 20;
                        }
                        else if (tmpc == 0xAD)
                        {
                            frameFlag = 30;
                        }
                        else if (tmpc == 0xAE)
                        {
                            frameFlag = 40;
                        }
                        else if (tmpc == 0xAF)
                        {
                            frameFlag = 50;
                        }
                        else if (tmpc == 0xB0)
                        {
                            frameFlag = 60;
                        }
                        break;
                    case 2:
                        byteList.Add(tmpc);
                        // Waits until byteList holds bufferOffset bytes plus the whole
                        // msg_inrecv_struct, so the header is only decoded once it is complete.
                        if (byteList.Count < bufferOffset + Marshal.SizeOf(typeof(msg_inrecv_struct)))
                        {
                            break;
                        }
                        recv = (msg_inrecv_struct)StructMarshal.BytesToStructure(byteList.Skip(bufferOffset).ToArray(), typeof(msg_inrecv_struct));
                        // The length field is a code that DecodeSizeCode turns into a byte count.
                        // More than 64 is refused, since a CAN FD frame carries at most 64 data
                        // bytes.
                        dataLen = DecodeSizeCode(recv.len);
                        if (dataLen > 64)
                        {
                            ResetFrameState();
                        }
                        else if (dataLen == 0 || recv.remote)
                        {
                            frameFlag = 4;
                        }
                        else
                        {
                            frameFlag = 3;
                        }
                        break;
                    case 3:
                        byteList.Add(tmpc);
                        // With dataLen 8, for example, this state ends once byteList has reached
                        // bufferOffset plus the header size plus 8.
                        if (byteList.Count >= bufferOffset + Marshal.SizeOf(typeof(msg_inrecv_struct)) + dataLen)
                        {
                            frameFlag = 4;
                        }
                        break;
                    case 4:
                        // The CRC8 runs over every stored byte from the start marker on, and the
                        // checksum byte itself is never added. A mismatch drops the frame
                        // silently, and ResetFrameState runs either way.
                        if (tmpc == Checksum.ComputeChecksum(byteList.ToArray(), Checksum.ChecksumAlgorithm.CRC8, 7, 0, 0, false, false))
                        {
                            tmprawdata.FD = recv.can_type;
                            tmprawdata.Remote = recv.remote;
                            tmprawdata.BRS = recv.brs;
                            tmprawdata.IDType = recv.id_type ? IDTypeDef.EXT : IDTypeDef.STD;
                            tmprawdata.ID = recv.id;
                            tmprawdata.TimeStamp = recv.timestamp;
                            tmprawdata.DataLen = dataLen;
                            // The payload is everything after the header, which is an empty array
                            // for a remote or zero-length frame.
                            tmprawdata.HexByteData = byteList.Skip(bufferOffset + Marshal.SizeOf(typeof(msg_inrecv_struct))).ToArray();

                            // Builds a line such as "FD:1 BRS:0 DLC:8 ID:… Data:01 02 03" after a
                            // line break, and the FD, BRS and DLC part appears only when
                            // ShowDetail is set.
                            tt = "";
                            tt = tt + "\r\n";

                            if (State.ShowDetail == true)
                            {
                                tt = tt + "FD:" + (!tmprawdata.FD ? "0" : "1") + " ";
                                tt = tt + "BRS:" + (!tmprawdata.BRS ? "0" : "1") + " ";
                                tt = tt + "DLC:" + tmprawdata.DataLen.ToString() + " ";
                            }

                            tt = tt + "ID:";
                            tt = tt + Lengths.FormatTypeId(tmprawdata.IDType, tmprawdata.ID);
                            tt = tt + " ";
                            tt = tt + "Data:";

                            if (tmprawdata.Remote == true)
                            {
                                tt = tt + "RTR";
                            }
                            else
                            {
                                // BitConverter.ToString joins bytes as "01-02", and the Replace
                                // call turns that into "01 02".
                                tt = tt + BitConverter.ToString(tmprawdata.HexByteData).Replace("-", " ");
                            }

                            if (State.IsRead2Log == true)
                            {
                                LogRx(tt);
                            }
                            // Counted for every frame that passes its checksum, whether or not it
                            // is logged.
                            State.RxCntFast++;

                            // A GroupSelectIndex of -1 skips parsing. Otherwise the same payload
                            // array goes to each checked entry whose ID and ID type both match.
                            if (State.RecvHexParse == true && State.GroupSelectIndex != -1)
                            {
                                id = State.GroupSelectIndex;
                                foreach (PacketRecvL1 tmpPkt in packetGroups[id].RecvHexList)
                                {
                                    if (tmpPkt.Checked)
                                    {
                                        if (tmpPkt.ID == tmprawdata.ID && tmpPkt.IDType == tmprawdata.IDType)
                                        {
                                            tmpPkt.DataIn(tmprawdata.HexByteData);
                                        }
                                    }
                                }
                            }
                        }
                        ResetFrameState();
                        break;
                    case 10:
                        byteList.Add(tmpc);
                        frameFlag = 11;
                        break;
                    case 11:
                        byteList.Add(tmpc);
                        frameFlag = 12;
                        break;
                    case 12:
                        if (tmpc == Checksum.ComputeChecksum(byteList.ToArray(), Checksum.ChecksumAlgorithm.CRC8, 7, 0, 0, false, false))
                        {
                            // The frame is laid out as marker, 0xAB, TEC, REC and CRC, so indexes
                            // 2 and 3 are the two counters.
                            State.TEC = byteList[2];
                            State.REC = byteList[3];
                            LogError(string.Format("TEC:{0} REC:{1}", State.TEC, State.REC));
                        }
                        ResetFrameState();
                        break;
                    case 20:
                        byteList.Add(tmpc);
                        frameFlag = 21;
                        break;
                    case 21:
                        if (tmpc == Checksum.ComputeChecksum(byteList.ToArray(), Checksum.ChecksumAlgorithm.CRC8, 7, 0, 0, false, false))
                        {
                            // The low three bits hold the arbitration-phase error type and bits 4
                            // to 6 the data-phase one, so 0x23 gives 3 and 2. Only nonzero types
                            // appear in the log line.
                            errType = (FDErrTypeDef)(byteList[2] & 7);
                            State.AErrType = errType;
                            errType = (FDErrTypeDef)(byteList[2] >> 4 & 7);
                            State.DErrType = errType;
                            if (State.AErrType != 0 || State.DErrType != 0)
                            {
                                LogError(string.Concat("CAN错误:",
                                    State.AErrType != 0 ? EnumExtensions.GetDescription(State.AErrType) + " (仲裁段) " : "",
                                    State.DErrType != 0 ? EnumExtensions.GetDescription(State.DErrType) + " (数据段) " : ""));
                            }
                        }
                        ResetFrameState();
                        break;
                    case 30:
                        byteList.Add(tmpc);
                        frameFlag = 31;
                        break;
                    case 31:
                        if (tmpc == Checksum.ComputeChecksum(byteList.ToArray(), Checksum.ChecksumAlgorithm.CRC8, 7, 0, 0, false, false))
                        {
                            // Only the low four bits are used, and the highest set bit wins. For
                            // example, 0x03 gives ErrPassive, while bit 3 or bit 2 both give
                            // BusOff, and only bit 3 adds the extra bus-off text.
                            status = (byte)(byteList[2] & 15);
                            if ((status & 8) != 0)
                            {
                                State.ErrStatus = FDErrStatusDef.BusOff;
                                LogError("CAN状态:" + EnumExtensions.GetDescription(State.ErrStatus) + " CAN总线关闭");
                            }
                            else
                            {
                                if ((status & 4) != 0)
                                {
                                    State.ErrStatus = FDErrStatusDef.BusOff;
                                }
                                else if ((status & 2) != 0)
                                {
                                    State.ErrStatus = FDErrStatusDef.ErrPassive;
                                }
                                else if ((status & 1) != 0)
                                {
                                    State.ErrStatus = FDErrStatusDef.ErrWarning;
                                }
                                else
                                {
                                    State.ErrStatus = FDErrStatusDef.ErrNormal;
                                }
                                LogError("CAN状态:" + EnumExtensions.GetDescription(State.ErrStatus));
                            }
                        }
                        ResetFrameState();
                        break;
                    case 40:
                        byteList.Add(tmpc);
                        frameFlag = 41;
                        break;
                    case 41:
                        byteList.Add(tmpc);
                        frameFlag = 42;
                        break;
                    case 42:
                        byteList.Add(tmpc);
                        frameFlag = 43;
                        break;
                    case 43:
                        byteList.Add(tmpc);
                        frameFlag = 44;
                        break;
                    case 44:
                        byteList.Add(tmpc);
                        frameFlag = 45;
                        break;
                    case 45:
                        byteList.Add(tmpc);
                        frameFlag = 46;
                        break;
                    case 46:
                        if (tmpc == Checksum.ComputeChecksum(byteList.ToArray(), Checksum.ChecksumAlgorithm.CRC8, 7, 0, 0, false, false))
                        {
                            // Each value is a 16-bit little-endian pair, so bytes 0x10 and 0x27
                            // give 10000. The ushort sum wraps once the two rates total more than
                            // 65535.
                            State.TxFrameRate = (ushort)(byteList[2] | byteList[3] << 8);
                            State.RxFrameRate = (ushort)(byteList[4] | byteList[5] << 8);
                            State.AllFrameRate = (ushort)(State.TxFrameRate + State.RxFrameRate);
                            // Bus load arrives in hundredths, so 10000 becomes 100.0.
                            State.BusLoad = (ushort)(byteList[6] | byteList[7] << 8) / 100d;
                        }
                        ResetFrameState();
                        break;
                    case 50:
                        // This frame is only the marker and 0xAF, so the byte after the type is
                        // already the checksum.
                        if (tmpc == Checksum.ComputeChecksum(byteList.ToArray(), Checksum.ChecksumAlgorithm.CRC8, 7, 0, 0, false, false))
                        {
                            State.CycleStatus = false;
                        }
                        ResetFrameState();
                        break;
                    case 60:
                        byteList.Add(tmpc);
                        frameFlag = 61;
                        break;
                    case 61:
                        byteList.Add(tmpc);
                        frameFlag = 62;
                        break;
                    case 62:
                        if (tmpc == Checksum.ComputeChecksum(byteList.ToArray(), Checksum.ChecksumAlgorithm.CRC8, 7, 0, 0, false, false))
                        {
                            // The little-endian count is added to TxCnt, not written over it.
                            txCount = (ushort)(byteList[2] | byteList[3] << 8);
                            State.TxCnt += txCount;
                        }
                        ResetFrameState();
                        break;
                    // Any frameFlag value not handled above is passed to ResetFrameState.
                    default:
                        ResetFrameState();
                        break;
                }
            }
        }
    }

    private void WriteCustomCanConfig(object sender, RoutedEventArgs e)
    {
        // The dialog starts from the current State.CANCustom values.
        CanTimingWindow timingWindow = new CanTimingWindow(State.CANCustom);
        timingWindow.Owner = this;
        bool? dialogResult = timingWindow.ShowDialog();

        if (dialogResult == true)
        {
            List<byte> configCmd = new List<byte>();

            // Two leading bytes are reserved. The first holds the enable flag and the second stays
            // zero.
            configCmd.AddRange(new byte[2]);
            configCmd[0] = timingWindow.Config.Enable ? (byte)1 : (byte)0;

            // Each timing value is added in the machine's byte order, and its width depends on the
            // type of its property.
            configCmd.AddRange(BitConverter.GetBytes(timingWindow.Config.Prescal));
            configCmd.AddRange(BitConverter.GetBytes(timingWindow.Config.Sjw));
            configCmd.AddRange(BitConverter.GetBytes(timingWindow.Config.Seg1));
            configCmd.AddRange(BitConverter.GetBytes(timingWindow.Config.Seg2));

            // The command is the 11 ASCII bytes of SET_CAN_MOD, then the two flag bytes, then
            // prescaler, SJW, Seg1 and Seg2.
            byte[] cmdarr = Encoding.ASCII.GetBytes("SET_CAN_MOD").Concat(configCmd).ToArray();

            if (SendRequest(null, device_id_enum.DEVICE_COMMON, (byte)msgid_common_out_enum.MSG_COMMON_OUT_SET_PARAM, cmdarr, null) == SendResult.RetOK)
            {
                // The JSON round trip stores a separate BitTimingConfig rather than the dialog's
                // own object. This happens only after RetOK, so a failed send leaves the old
                // setting in place.
                State.CANCustom = JsonConvert.DeserializeObject<BitTimingConfig>(JsonConvert.SerializeObject(timingWindow.Config));
            }
        }
    }
}
