/*
 * Exercises the send and receive field cells of a frame: the field type fixes a cell's byte count
 * and HexData length, byte order applies only in some cases, received bytes are cut to the cell
 * width and announced later through property changes, and expressions are rewritten when stored.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using publicType;
using Xunit;

public class FieldTableTests
{
    [Fact]
    public void EverySendFieldTypeHasItsRow()
    {
        // Expected CntLimit and HexData length for each send field type; CustomArray starts with
        // zero bytes.
        var widths = new Dictionary<HexFieldTypeDef, int>
        {
            { HexFieldTypeDef.Nummber, 1 }, { HexFieldTypeDef.CustomByte1, 1 }, { HexFieldTypeDef.CustomByte2, 2 },
            { HexFieldTypeDef.CustomByte3, 3 }, { HexFieldTypeDef.CustomByte4, 4 }, { HexFieldTypeDef.CustomByte8, 8 },
            { HexFieldTypeDef.CustomArray, 0 },
        };
        foreach (var w in widths)
        {
            var f = new HexFieldContentL2 { HexType = w.Key };
            Assert.Equal(w.Value, f.CntLimit);
            Assert.Equal(w.Value, f.HexData.Length);
        }
    }

    [Fact]
    public void SendFieldByteOrderAppliesToWideCountersAndValueControls()
    {
        var counter = new HexFieldContentL2 { HexType = HexFieldTypeDef.Nummber };
        Assert.False(counter.HasBigEndian);
        // A one-byte counter has no byte order, and raising CntLimit to 2 makes byte order apply.
        counter.CntLimit = 2;
        Assert.True(counter.HasBigEndian);

        var f = new HexFieldContentL2 { HexType = HexFieldTypeDef.CustomByte2 };
        var names = new List<string>();
        f.PropertyChanged += (s, e) => names.Add(e.PropertyName);
        // IsBigEndian alone does not make byte order apply to a two-byte cell, but picking a UInt
        // value control does, and that change is reported under CreateControl, not HexType.
        f.IsBigEndian = true;
        Assert.False(f.HasBigEndian);
        f.CreateControl.SelectItem = CreateControlTypeDef.UInt;
        Assert.True(f.HasBigEndian);
        Assert.Contains("CreateControl", names);
        Assert.DoesNotContain("HexType", names);
    }

    [Fact]
    public void EveryReceiveFieldTypeHasItsRow()
    {
        foreach (RecvHexFieldTypeDef t in Enum.GetValues(typeof(RecvHexFieldTypeDef)))
        {
            var f = new RecvHexFieldContentL2 { HexType = t };
            Assert.Equal(t, f.HexType);
            Assert.Equal(f.CntLimit, f.HexData.Length);
        }
        // Every receive type keeps the type it was given and sizes HexData to its own CntLimit;
        // CustomByte2 gives two bytes.
        Assert.Equal(2, new RecvHexFieldContentL2 { HexType = RecvHexFieldTypeDef.CustomByte2 }.CntLimit);
        Assert.True(new RecvHexFieldContentL2 { HexType = RecvHexFieldTypeDef.CustomArrayAny }.IsOnlyOne);
    }

    [Fact]
    public void ReceivedValuesAreAnnouncedAfterTheDelay()
    {
        var f = new RecvHexFieldContentL2 { HexType = RecvHexFieldTypeDef.CustomByte2 };
        var names = new List<string>();
        f.PropertyChanged += (s, e) => { lock (names) names.Add(e.PropertyName); };
        // Three bytes put into a two-byte cell keep only the first two.
        f.HexData = new byte[] { 1, 2, 3 };
        f.Number = 5;
        Assert.Equal(new byte[] { 1, 2 }, f.HexData);
        bool Announced() { lock (names) return names.Contains("Number"); }
        // The change notices come later, on another thread, so the test polls up to 100 × 20 ms,
        // two seconds in all, and the handler and the checks lock the same list.
        for (int i = 0; i < 100 && !Announced(); i++) Thread.Sleep(20);
        lock (names)
        {
            Assert.Contains("HexData", names);
            Assert.Contains("Number", names);
            // The name of the internal timer callback must never reach listeners as a property
            // name.
            Assert.DoesNotContain("timerRefreshCallback", names);
        }
    }

    [Fact]
    public void ExpressionsAreStoredWithTheVariableNamedValue()
    {
        var c = new RecvContentDataConvertL3 { Expression = "Value*MAX" };
        // Stored text is rewritten exactly as pinned here: Value becomes value and MAX becomes
        // Max.
        Assert.Equal("value*Max", c.Expression);
    }
}
