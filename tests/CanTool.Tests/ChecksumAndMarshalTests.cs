using System.Runtime.InteropServices;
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

    [Fact]
    public void Crc8ReflectionAndXorOutApply()
    {
        // CRC-8/ROHC (refIn, refOut, init 0xFF) and CRC-8/ITU (xorOut 0x55) check values.
        var data = Encoding.ASCII.GetBytes("123456789");
        Assert.Equal(0xD0, Checksum.ComputeChecksum(data, Checksum.ChecksumAlgorithm.CRC8, 0x07, 0xFF, 0x00, true, true));
        Assert.Equal(0xA1, Checksum.ComputeChecksum(data, Checksum.ChecksumAlgorithm.CRC8, 0x07, 0x00, 0x55));
    }

    [Fact]
    public void SumWrapsAndXorFolds()
    {
        Assert.Equal(0x01, Checksum.ComputeChecksum(new byte[] { 0xFF, 0x02 }, Checksum.ChecksumAlgorithm.SUM));
        Assert.Equal(0x0F, Checksum.ComputeChecksum(new byte[] { 0xF0, 0xFF }, Checksum.ChecksumAlgorithm.XOR));
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct Sample
    {
        public byte A;
        public ushort B;
        public uint C;
    }

    [Fact]
    public void StructRoundTripsThroughPackedBytes()
    {
        var bytes = StructMarshal.StructureToBytes(new Sample { A = 1, B = 0x0302, C = 0x07060504 });
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7 }, bytes);
        var back = (Sample)StructMarshal.BytesToStructure(new byte[] { 9, 8, 0, 1, 0, 0, 0, 0xEE }, typeof(Sample));
        Assert.Equal(9, back.A);
        Assert.Equal(8, back.B);
        Assert.Equal(1u, back.C);
    }
}
