using Xunit;

public class LengthsTests
{
    [Theory]
    [InlineData("Item", "Item1")]
    [InlineData("Item9", "Item10")]
    [InlineData("Item007", "Item8")]
    [InlineData("", "1")]
    [InlineData("Item99999999999", "Item99999999999")]
    public void IncrementNameCountsUpTheTrailingNumber(string name, string next)
    {
        Assert.Equal(next, Lengths.IncrementName(name));
    }
}
