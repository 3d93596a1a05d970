/*
 * Checks that NotifyingCollection raises ItemPropertyChanged, with the list, the item and the
 * property name, only for items it holds at that moment: an item removed, replaced by index or
 * cleared stops reporting, and an item set in by index starts.
 */
using System.Collections.Generic;
using publicType;
using Xunit;

public class NotifyingCollectionTests
{
    [Fact]
    public void ForwardsChangesOfItemsOnlyWhileTheyAreInTheList()
    {
        var list = new NotifyingCollection<ValueNameClass>();
        var seen = new List<(object, object, string)>();
        list.ItemPropertyChanged += (l, s, e) => seen.Add((l, s, e.PropertyName));
        var a = new ValueNameClass();
        var b = new ValueNameClass();
        list.Add(a);
        list.Add(b);

        a.Name = "x";
        Assert.Equal((list, a, "Name"), seen[0]);

        list.Remove(a);
        a.Name = "y";
        var c = new ValueNameClass();
        // Replacing b at index 0 unhooks b, so b's Value change below is not seen and c's Name
        // change becomes the second entry.
        list[0] = c;
        b.Value = 3;
        c.Name = "z";
        Assert.Equal((list, c, "Name"), seen[1]);

        list.Clear();
        c.Value = 3;
        // After Clear, c's change adds nothing, so only a's first change and c's one change were
        // ever recorded.
        Assert.Equal(2, seen.Count);
    }
}
