/*
 * Checks that BitTimingConfig pulls prescaler and segment values into their Min/Max limits and
 * recomputes Baud from them, and that a config left with zero limits forces its values to zero
 * while Baud keeps its earlier text.
 */
using Xunit;

public class BitTimingConfigTests
{
    [Fact]
    public void ValuesAreClampedToTheirLimitsAndBaudFollows()
    {
        var config = new BitTimingConfig { PrescalMin = 1, PrescalMax = 1024, Seg1Min = 1, Seg1Max = 256, Seg2Min = 1, Seg2Max = 128 };
        config.Prescal = 2000;
        Assert.Equal(1024, config.Prescal);
        config.Prescal = 12;
        config.Seg1 = 0;
        Assert.Equal(1, config.Seg1);
        // With Seg1 13, Seg2 2 and the one sync quantum, a bit has 1 + 13 + 2 = 16 quanta, and the
        // sample point falls after 1 + 13 = 14 of them.
        config.Seg1 = 13;
        config.Seg2 = 2;
        // 120 MHz / 12 / 16 = 625 kbit/s, sample point 14 / 16.
        Assert.Equal("625Kbps,采样点87.5%", config.Baud);
    }

    [Fact]
    public void ZeroLimitsForceZeroAndKeepThePreviousText()
    {
        var config = new BitTimingConfig();
        config.Prescal = 5;
        Assert.Equal(0, config.Prescal);
        Assert.Equal("1Mbps,采样点75%", config.Baud);
    }
}
