/*
 * Checks how CanDeviceSettings numbers filter entries: a checked FilterEdit gets the count of
 * checked entries before it in its list, and the numbers are redone when an entry's Checked flag
 * changes or an entry is removed. It also checks that InitFilterLists sets each list's ID type on
 * lists that were replaced wholesale.
 */
using publicType;
using Xunit;

public class CanDeviceSettingsTests
{
    [Fact]
    public void CheckedFiltersAreNumberedInListOrder()
    {
        var s = new CanDeviceSettings();
        var a = new FilterEdit { Checked = true };
        var b = new FilterEdit();
        var c = new FilterEdit { Checked = true };
        s.StdList.Add(a);
        s.StdList.Add(b);
        s.StdList.Add(c);
        // The unchecked b also reads 0, and c reads 1 because only a is checked ahead of it.
        Assert.Equal(new uint[] { 0, 0, 1 }, new[] { a.Number, b.Number, c.Number });

        b.Checked = true;
        Assert.Equal(new uint[] { 0, 1, 2 }, new[] { a.Number, b.Number, c.Number });

        s.StdList.Remove(a);
        Assert.Equal(new uint[] { 0, 1 }, new[] { b.Number, c.Number });
    }

    [Fact]
    public void InitFilterListsSetsTheIdTypeOfEachList()
    {
        var s = new CanDeviceSettings();
        s.StdList = new NotifyingCollection<FilterEdit> { new FilterEdit { IDType = IDTypeDef.EXTENDED_ID, Checked = true } };
        s.ExtList = new NotifyingCollection<FilterEdit> { new FilterEdit(), new FilterEdit { Checked = true } };
        // The lists were replaced by assignment, so InitFilterLists is called before the test
        // relies on their ID types or on renumbering.
        s.InitFilterLists();
        Assert.Equal(IDTypeDef.STANDARD_ID, s.StdList[0].IDType);
        Assert.Equal(IDTypeDef.EXTENDED_ID, s.ExtList[0].IDType);
        Assert.Equal(0u, s.ExtList[1].Number);
        s.ExtList[0].Checked = true;
        Assert.Equal(1u, s.ExtList[1].Number);
    }
}
