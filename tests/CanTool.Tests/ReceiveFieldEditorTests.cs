using publicType;
using Xunit;

public class ReceiveFieldEditorTests
{
    // PacketRecvWindow lets the user pick an added field's conversion from
    // DataConvert.OptSelectArray; its value-name list needs Enum and its FIFO list needs Fifo.
    [Fact]
    public void AddedFieldsOfferTheConversionsTheirListsNeed()
    {
        var value = new RecvHexFieldContentL2 { HexType = RecvHexFieldTypeDef.CustomByte2 };
        var array = new RecvHexFieldContentL2 { HexType = RecvHexFieldTypeDef.CustomArray };
        Assert.Contains(RecvDataConvertTypeDef.Enum, value.DataConvert.OptSelectArray);
        Assert.Contains(RecvDataConvertTypeDef.Fifo, array.DataConvert.OptSelectArray);
        Assert.Contains(value.DataConvert.SelectItem, value.DataConvert.OptSelectArray);
        Assert.Contains(array.DataConvert.SelectItem, array.DataConvert.OptSelectArray);
    }
}
