using System;
using System.Linq;
using System.Runtime.InteropServices;
using publicType;
using Xunit;

/// <summary>
/// The USB wire structs as MainWindow builds and parses them (SendCommand, ParseResponse,
/// SendCanPacket, OnCycleSendClick, SendRequest, ParseReceivedFrames, the GET_PARAM reply).
/// </summary>
public class WireStructsTests
{
    [Fact]
    public void ReplyHeaderIsSixBytesWithTheLengthLowByteFirst()
    {
        // SendCommand writes 74, device, direction, message id, length low, length high;
        // ParseResponse reads a reply back through msg_struct and checks length + 6.
        Assert.Equal(6, Marshal.SizeOf(typeof(msg_struct)));
        var header = (msg_struct)StructMarshal.BytesToStructure(new byte[] { 74, 1, 1, 3, 0x05, 0x01, 0xEE }, typeof(msg_struct));
        Assert.Equal(74, header.fix_code);
        Assert.Equal((byte)device_id_enum.DEVICE_CAN, header.device_id);
        Assert.Equal(1, header.trasc_dir);
        Assert.Equal((byte)msgid_can_out_enum.MSG_CAN_SENDN, header.msg_id);
        Assert.Equal(0x0105, header.payload_len);
    }

    [Fact]
    public unsafe void SingleFrameCarriesItsHeaderThenSixtyFourDataBytes()
    {
        // SendCanPacket: id, id_type, can_type, remote, len, brs, then the fixed data buffer.
        msg_outsend_struct s = default;
        s.id = 0x12345678;
        s.id_type = 1;
        s.can_type = 1;
        s.remote = 0;
        s.len = 3;
        s.brs = 1;
        Marshal.Copy(new byte[] { 0xA1, 0xA2, 0xA3 }, 0, (IntPtr)s.data, 3);
        byte[] bytes = StructMarshal.StructureToBytes(s);
        Assert.Equal(9 + 64, bytes.Length);
        Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12, 1, 1, 0, 3, 1, 0xA1, 0xA2, 0xA3, 0 }, bytes.Take(13).ToArray());
    }

    [Fact]
    public unsafe void CyclicFrameCarriesItsHeaderThenSixtyFourDataBytes()
    {
        // OnCycleSendClick: delay, datasin, datainc, cnts, idinc, id_type, id, can_type, remote,
        // len, brs, then the fixed data buffer; the request adds the data bytes again after it.
        msg_outsendn_struct s = default;
        s.delay = 5000000;
        s.datasin = 0;
        s.datainc = 1;
        s.cnts = 10;
        s.idinc = 1;
        s.id_type = 0;
        s.id = 0x7FF;
        s.can_type = 0;
        s.remote = 0;
        s.len = 2;
        s.brs = 1;
        Marshal.Copy(new byte[] { 0x11, 0x22 }, 0, (IntPtr)s.data, 2);
        byte[] bytes = StructMarshal.StructureToBytes(s);
        Assert.Equal(20 + 64, bytes.Length);
        Assert.Equal(new byte[] { 0x40, 0x4B, 0x4C, 0x00, 0, 1, 10, 0, 0, 0, 1, 0, 0xFF, 0x07, 0, 0, 0, 0, 2, 1, 0x11, 0x22, 0 }, bytes.Take(23).ToArray());
    }

    [Fact]
    public void ReceivedFrameHeaderHasOneByteFlagsAndFollowsTheTypeBytes()
    {
        // ParseReceivedFrames skips 0xFF 0xAA and reads the header: four one-byte flags, the ID,
        // the timestamp and the DLC code; the data bytes follow it.
        Assert.Equal(11, Marshal.SizeOf(typeof(msg_inrecv_struct)));
        byte[] packet = { 0xFF, 0xAA, 1, 0, 1, 1, 0x21, 0x43, 0x65, 0x07, 0x34, 0x12, 0x09, 0xDD };
        var recv = (msg_inrecv_struct)StructMarshal.BytesToStructure(packet.Skip(2).ToArray(), typeof(msg_inrecv_struct));
        Assert.True(recv.can_type);
        Assert.False(recv.remote);
        Assert.True(recv.brs);
        Assert.True(recv.id_type);
        Assert.Equal(0x07654321u, recv.id);
        Assert.Equal(0x1234, recv.timestamp);
        Assert.Equal(9, recv.len);
    }

    [Fact]
    public void ParameterReplyBlocksHaveTheSizesTheParserSkips()
    {
        // The GET_PARAM parser takes these sizes off the reply in turn.
        Assert.Equal(16, Marshal.SizeOf(typeof(param_desc_struct)));
        Assert.Equal(8, Marshal.SizeOf(typeof(param_range_struct)));
        Assert.Equal(4, Marshal.SizeOf(typeof(param_enum_struct)));
        Assert.Equal(1, Marshal.SizeOf(typeof(msg_outstart_struct)));
        Assert.Equal(1, Marshal.SizeOf(typeof(msg_inresult_ack_struct)));
        byte[] desc = { 2, 0, 4, 0, 1, 0, 5, 0, 0, 0, 0, 0, 1, 0, 0, 0 };
        var d = (param_desc_struct)StructMarshal.BytesToStructure(desc, typeof(param_desc_struct));
        Assert.Equal(4, d.param_contentsize);
        Assert.Equal(5, d.param_namesize);
        Assert.Equal(0u, d.param_rangeaddr);
        Assert.Equal(1u, d.param_enumaddr);
    }
}
