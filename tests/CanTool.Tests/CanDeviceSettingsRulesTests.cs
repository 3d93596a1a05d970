/*
 * Sets CanDeviceSettings properties one at a time and reads back what the setters made of them, so
 * each rule is pinned by its observable effect, not by how the class stores it; the last test runs
 * the custom bit timing set through Newtonsoft.Json the way the timing dialog does.
 */
using Newtonsoft.Json;
using publicType;
using Xunit;

/// <summary>
/// The settings rules the device jobs rest on: cyclic-send values, the closing of a device,
/// versions and the bit timing sets the parameter reads and the timing dialog fill.
/// </summary>
public class CanDeviceSettingsRulesTests
{
    [Fact]
    public void CyclicSendValuesNeverReachZero()
    {
        var s = new CanDeviceSettings();
        // The floors differ by property: delay and count go to 10, the number of times to 1, and
        // the remaining count only to 0, the same value stopping a cycle leaves in the test below.
        s.CycleDelay = 0;
        s.CycleCnts = 0;
        s.CycleTimes = -3;
        s.CycleRemainTimes = -1;
        Assert.Equal(10u, s.CycleDelay);
        Assert.Equal(10u, s.CycleCnts);
        Assert.Equal(1, s.CycleTimes);
        Assert.Equal(0, s.CycleRemainTimes);
    }

    [Fact]
    public void DataIncrementAndDataSineExcludeEachOther()
    {
        var s = new CanDeviceSettings();
        // Turning one flag on turns the other off, but turning DataInc off does not switch DataSin
        // back on.
        s.DataInc = true;
        s.DataSin = true;
        Assert.False(s.DataInc);
        s.DataInc = true;
        Assert.False(s.DataSin);
        s.DataInc = false;
        Assert.False(s.DataSin);
    }

    [Fact]
    public void ClosingTheDeviceStopsTheBusAndClearsItsState()
    {
        var s = new CanDeviceSettings();
        s.OpenStatus = true;
        s.DevicePath = @"\\?\usb#vid_ffff&pid_0004";
        s.EP2WritePrepare = false;
        s.CANStatus = true;
        s.CycleStatus = true;
        s.TxFrameRate = 10;
        s.RxFrameRate = 20;
        s.AllFrameRate = 30;
        s.BusLoad = 45.67;
        s.RxCnt = 5;
        // Closing clears the path, the bus and cycle flags, the frame rates and the bus load, but
        // keeps counters such as RxCnt, and EP2WritePrepare, which was false while open, reads
        // true again once the device reopens.
        s.OpenStatus = false;
        Assert.Equal("", s.DevicePath);
        Assert.False(s.CANStatus);
        Assert.False(s.CycleStatus);
        Assert.Equal(0, s.TxFrameRate + s.RxFrameRate + s.AllFrameRate);
        Assert.Equal(0d, s.BusLoad);
        Assert.Equal(5u, s.RxCnt);
        s.OpenStatus = true;
        Assert.True(s.EP2WritePrepare);
    }

    [Fact]
    public void StoppingTheProgramTimedCycleDropsTheRemainingCount()
    {
        var s = new CanDeviceSettings();
        s.CycleRemainTimes = 4;
        // Starting the cycle leaves the remaining count alone; only stopping it resets the count
        // to 0.
        s.IsCycleSendStart = true;
        Assert.Equal(4, s.CycleRemainTimes);
        s.IsCycleSendStart = false;
        Assert.Equal(0, s.CycleRemainTimes);
    }

    [Fact]
    public void FirmwareVersionKeepsItsLastNonEmptyValue()
    {
        var s = new CanDeviceSettings();
        s.FirmVersion = "V1.2.0";
        // An empty version does not overwrite FirmVersionLast, and with no current FirmVersion an
        // offered upgrade does not raise FirmNewVersionShow, even though an older version is still
        // remembered.
        s.FirmVersion = "";
        Assert.Equal("V1.2.0", s.FirmVersionLast);
        s.FirmVersionUpgrade = "V2.0.0";
        Assert.False(s.FirmNewVersionShow);
    }

    [Fact]
    public void TheTimingDialogsCopyKeepsLimitsAndValues()
    {
        // CanTimingWindow edits a JSON copy of the set, and the caller stores a JSON copy of the
        // result: the limits must arrive before the values they clamp.
        var s = new CanDeviceSettings();
        s.CANCustom.CANFDClk = 80000000;
        s.CANCustom.Prescal = 10;
        s.CANCustom.Seg1 = 13;
        s.CANCustom.Seg2 = 2;
        s.CANCustom.Sjw = 2;
        // The copy's PrescalMax of 512 comes with the 80000000 clock; the values 10, 13, 2 and 2
        // come back intact only if those limits are set before the values, and Baud is compared
        // with the original rather than with fixed text.
        var copy = JsonConvert.DeserializeObject<BitTimingConfig>(JsonConvert.SerializeObject(s.CANCustom));
        Assert.Equal(512, copy.PrescalMax);
        Assert.Equal(10, copy.Prescal);
        Assert.Equal(13, copy.Seg1);
        Assert.Equal(2, copy.Seg2);
        Assert.Equal(2, copy.Sjw);
        Assert.Equal(80000000u, copy.CANFDClk);
        Assert.Equal(s.CANCustom.Baud, copy.Baud);
    }
}
