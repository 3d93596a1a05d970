using System.Text;
using Xunit;

public class ChecksumAndMarshalTests
{
    [Fact]
    public void Crc8OfTheStreamMatchesTheCheckValue()
    {
        // The parameters ParseReceivedFrames checks the stream with: poly 0x07, init 0.
        var data = Encoding.ASCII.GetBytes("123456789");
        Assert.Equal(0xF4, Checksum.ComputeChecksum(data, Checksum.ChecksumAlgorithm.CRC8, 0x07, 0x00));
    }
}
