/*
 * Checks the frame rules PacketSendL1 enforces in its setters: the ID is cut to the 11-bit or
 * 29-bit range of its type, and FD limits length, BRS and Remote. It also checks the order of
 * change notices when FD toggles, a JSON round trip of an extended FD frame, building the payload
 * from field cells, and when ControlCreateEvent fires.
 */
using Newtonsoft.Json;
using publicType;
using Xunit;

public class PacketSendL1Tests
{
    [Fact]
    public void IdIsCutToTheRangeOfItsType()
    {
        var p = new PacketSendL1();
        // Only the low 11 bits of 0x12345 survive, leaving 0x345.
        p.ID = 0x12345;
        Assert.Equal(0x345u, p.ID);

        p.IDType = IDTypeDef.EXTENDED_ID;
        p.ID = 0xFFFFFFFF;
        Assert.Equal(0x1FFFFFFFu, p.ID);

        // Narrowing drops the high bits for good.
        p.IDType = IDTypeDef.STANDARD_ID;
        // Narrowing masked 0x1FFFFFFF to 0x7FF, and widening again does not bring the lost bits
        // back.
        p.IDType = IDTypeDef.EXTENDED_ID;
        Assert.Equal(0x7FFu, p.ID);
    }

    [Fact]
    public void LengthFollowsFdRemoteAndBrs()
    {
        var p = new PacketSendL1();
        // Without FD the length is capped at 8 and BRS cannot be set.
        p.DataLen = 12;
        Assert.Equal(8, p.DataLen);
        p.BRS = true;
        Assert.False(p.BRS);

        p.FD = true;
        p.BRS = true;
        // With FD on, 12 is a valid length and BRS is accepted, but a remote frame is refused,
        // since CAN FD has no remote frames.
        p.DataLen = 12;
        Assert.Equal(12, p.HexByteData.Length);
        p.Remote = true;
        Assert.False(p.Remote);

        // Leaving FD trims the frame to 8 bytes and clears BRS.
        p.FD = false;
        Assert.Equal(8, p.DataLen);
        Assert.Equal(8, p.HexByteData.Length);
        Assert.False(p.BRS);

        // Outside FD a remote frame is allowed but carries no data, so the length drops to 0 and
        // the payload is emptied.
        p.Remote = true;
        Assert.Equal(0, p.DataLen);
        Assert.Empty(p.HexByteData);
    }

    [Fact]
    public void DataLenIsRaisedWhenFdTogglesEitherWay()
    {
        var p = new PacketSendL1();
        var names = new System.Collections.Generic.List<string>();
        p.PropertyChanged += (s, e) => names.Add(e.PropertyName);
        p.FD = true;
        // The same three names arrive in the same order whichever way FD goes.
        Assert.Equal(new[] { "FD", "LenList", "DataLen" }, names);
        names.Clear();
        p.FD = false;
        Assert.Equal(new[] { "FD", "LenList", "DataLen" }, names);
    }

    [Fact]
    public void JsonRoundTripKeepsAnFdFrame()
    {
        var p = new PacketSendL1();
        p.IDType = IDTypeDef.EXTENDED_ID;
        p.ID = 0x12345678;
        p.FD = true;
        p.BRS = true;
        p.DataLen = 64;
        var data = new byte[64];
        for (int i = 0; i < data.Length; i++) data[i] = (byte)(i + 1);
        p.HexByteData = data;

        // The ID above 0x7FF, BRS and the 64-byte length each depend on IDType or FD, so the round
        // trip holds only if those are restored in the copy before the values they limit.
        var copy = JsonConvert.DeserializeObject<PacketSendL1>(JsonConvert.SerializeObject(p));

        Assert.Equal(IDTypeDef.EXTENDED_ID, copy.IDType);
        Assert.Equal(0x12345678u, copy.ID);
        Assert.True(copy.FD);
        Assert.True(copy.BRS);
        Assert.Equal(64, copy.DataLen);
        Assert.Equal(data, copy.HexByteData);
    }

    [Fact]
    public void FieldCellsBuildThePayloadInListOrder()
    {
        var p = new PacketSendL1();
        p.Enable = true;
        var a = new HexFieldContentL2 { HexType = HexFieldTypeDef.CustomByte2 };
        var b = new HexFieldContentL2 { HexType = HexFieldTypeDef.CustomByte1 };
        p.hexFieldContent.Add(a);
        p.hexFieldContent.Add(b);
        a.HexData = new byte[] { 0x11, 0x22 };
        b.HexData = new byte[] { 0x33 };

        // Cell a fills bytes 0 and 1, cell b byte 2, and the rest of the default 8-byte frame
        // stays zero; b, second in the list, gets ID 1.
        Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0, 0, 0, 0, 0 }, p.HexByteData);
        Assert.Equal(1, b.ID);
    }

    [Fact]
    public void OnlyAControlTypeChangeRebuildsThePanel()
    {
        var p = new PacketSendL1();
        p.Enable = true;
        var cell = new HexFieldContentL2 { HexType = HexFieldTypeDef.CustomByte1 };
        p.hexFieldContent.Add(cell);
        int rebuilds = 0;
        p.ControlCreateEvent += () => rebuilds++;

        // Changing a cell's data does not raise ControlCreateEvent; switching its control type
        // raises it exactly once.
        cell.HexData = new byte[] { 0x42 };
        Assert.Equal(0, rebuilds);

        cell.CreateControl.SelectItem = CreateControlTypeDef.UInt;
        Assert.Equal(1, rebuilds);
    }
}
