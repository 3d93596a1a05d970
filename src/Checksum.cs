/*
 * Computes a one-byte checksum over a byte array: a wrapping sum, an XOR of all bytes, or a CRC-8
 * whose polynomial, initial value, final XOR and bit reflection are passed in. ComputeChecksum
 * picks the routine by algorithm, and the CRC-8 routine calls Reflect to reverse bit order when
 * asked.
 */
using System.Runtime.InteropServices;
using static Checksum.ChecksumAlgorithm;

public static class Checksum
{
    public enum ReflectWidth
    {
        REF_4BIT = 4,
        REF_5BIT = 5,
        REF_6BIT = 6,
        REF_7BIT = 7,
        REF_8BIT = 8,
        REF_16BIT = 16,
        REF_32BIT = 32,
    }

    public enum ChecksumAlgorithm
    {
        SUM = 0,
        XOR = 1,
        CRC8 = 2,
    }

    /// <summary>
    /// Byte arithmetic wraps modulo 256, so 200 + 100 gives 44; an empty array gives 0.
    /// </summary>
    public static byte ComputeSum(byte[] data)
    {
        var sum = (byte)(0);
        foreach (var item in data)
            sum += item;
        return sum;
    }

    /// <summary>
    /// Starts from 0, so 0x0F and 0xFF give 0xF0 and an empty array gives 0.
    /// </summary>
    public static byte ComputeXor(byte[] data)
    {
        var result = (byte)default;
        foreach (var item in data)
            result ^= item;
        return result;
    }

    /// <summary>
    /// Reverses all 32 bits by swapping halves, bytes, nibbles, pairs and single bits, then shifts
    /// down the top width bits. For example 0x01 becomes 0x80000000, and shifting right by 24 for 8
    /// bits gives 0x80. An undefined width gives 0.
    /// </summary>
    static uint Reflect(uint value, ReflectWidth width)
    {
        value = (value & 0xFFFF0000) >> 16 |
                (value & 0x0000FFFF) << 16;
        value = (value & 0xFF00FF00) >> 8 |
                (value & 0x00FF00FF) << 8;
        value = (value & 0xF0F0F0F0) >> 4 |
                (value & 0x0F0F0F0F) << 4;
        value = (value & 0xCCCCCCCC) >> 2 |
                (value & 0x33333333) << 2;
        value = (value & 0xAAAAAAAA) >> 1 |
                (value & 0x55555555) << 1;
        return width switch
        {
            ReflectWidth.REF_4BIT => (value >> 28) & 0b00000000_00000000_00000000_00001111,
            ReflectWidth.REF_5BIT => (value >> 27) & 0b00000000_00000000_00000000_00011111,
            ReflectWidth.REF_6BIT => (value >> 26) & 0b00000000_00000000_00000000_01111111,
            ReflectWidth.REF_7BIT => (value >> 25) & 0b00000000_00000000_00000000_01111111,
            ReflectWidth.REF_8BIT => (value >> 24) & 0b00000000_00000000_00000000_11111111,
            ReflectWidth.REF_16BIT => (value >> 16) & 0b00000000_00000000_11111111_11111111,
            ReflectWidth.REF_32BIT => value & 0b11111111_11111111_11111111_11111111,
            _ => 0
        };
    }

    /// <summary>
    /// Each byte, bit-reversed first when refIn is set, is XORed into the register. Then eight left
    /// shifts each XOR in poly when the bit pushed out was 1, working from the most significant
    /// bit.
    /// </summary>
    static byte ComputeCrc8(byte[] data, byte poly, byte init,
        byte xorOut, bool refIn, bool refOut)
    {
        var crc = init;

        for (var i = 0; i < data.Length; ++i)
        {
            var current = data[i];
            if (refIn)
                crc ^= (byte)Reflect(current, ReflectWidth.REF_8BIT);
            else
                crc ^= current;
            for (var bit = 0; bit < 8; ++bit)
            {
                if ((crc & 0x80) != 0)
                    crc = (byte)((crc << 1) ^ poly);
                else
                    crc <<= 1;
            }
        }
        if (refOut)
            crc = (byte)Reflect(crc, ReflectWidth.REF_8BIT);
        return crc ^= xorOut;
    }

    /// <summary>
    /// The parameters after algorithm are used only for CRC8, and any other algorithm value returns
    /// 0.
    /// </summary>
    public static byte ComputeChecksum(byte[] data, ChecksumAlgorithm algorithm, 
        byte poly = default, byte init = default, 
        byte xorOut = default, bool refIn = default, 
        bool refOut = default) => algorithm switch
    {
        ChecksumAlgorithm.SUM => ComputeSum(data),
        ChecksumAlgorithm.XOR => ComputeXor(data),
        ChecksumAlgorithm.CRC8 => ComputeCrc8(data, 
            poly, init,
            xorOut, refIn, refOut),
        _ => default
    };
}
