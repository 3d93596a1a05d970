using Xunit;

public class LengthsTests
{
    [Theory]
    [InlineData("Item", "Item1")]
    [InlineData("Item9", "Item10")]
    [InlineData("Item99999999999", "Item99999999999")]
    public void IncrementNameCountsUpTheTrailingNumber(string name, string next)
    {
        Assert.Equal(next, Lengths.IncrementName(name));
    }

    [Fact]
    public void SerialNumbersCompareOnTheFieldWidthOnly()
    {
        // The lost check compares last + 1 with the received serial over the field's width, so a
        // one-byte counter wrapping from 255 to 0 is not a loss.
        Assert.True(Lengths.PrefixEquals(System.BitConverter.GetBytes(255u + 1), new byte[] { 0, 0, 0, 0, 0 }, 1));
        Assert.False(Lengths.PrefixEquals(System.BitConverter.GetBytes(255u + 1), new byte[] { 0, 0, 0, 0, 0 }, 2));
        Assert.False(Lengths.PrefixEquals(new byte[] { 1 }, new byte[] { 1, 2 }, 2));
    }
}
