/*
 * GetDescription gives a member's description text, and for a value that matches no FDErrStatusDef
 * member it gives the bare number.
 */
using publicType;
using Xunit;

public class EnumExtensionsTests
{
    [Fact]
    public void ValuesWithoutAMemberShowTheirNumber()
    {
        Assert.Equal("总线关闭", FDErrStatusDef.BusOff.GetDescription());
        Assert.Equal("9", ((FDErrStatusDef)9).GetDescription());
    }
}
