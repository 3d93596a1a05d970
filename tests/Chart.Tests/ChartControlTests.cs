/*
 * Drives a CurveChart harness through feeding, drawing, the wheel, keys and mouse presses, drags
 * and releases, then checks the outcome by scanning the drawn bitmap for the exact series and
 * thumb colours and by reading column ranges, raw values and RangeChanged. The helpers at the end
 * turn a pixel list into a horizontal extent, the screen y of the newest point, or the thumb's
 * columns on the strip's middle row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// One test per job of the chart, driven through the calls the curve window makes and read back
/// from the pixels the chart draws.
/// </summary>
public class ChartControlTests
{
    [Fact]
    public void FedSeriesAreDrawnInTheirBandsByTheirStyle()
    {
        // By the asserts, the first number is the band count, each tuple's third value picks the
        // drawing style (1 line, 2 dots, 0 not drawn) and its fourth value picks the band.
        CurveChart chart = new CurveChart(2,
            Tuple.Create("rising", Color.Red, 1, 0),
            Tuple.Create("dots", Color.Lime, 2, 1),
            Tuple.Create("hidden style", Color.Blue, 0, 0));

        // Feed must return an empty string; the three sequences feed the three series in order: 0
        // to 99, alternating 0 and 6, and 0 to 99 again.
        Assert.Equal("", chart.Feed(CurveChart.Range(0, 100), CurveChart.Range(0, 100).Select(v => v % 2 * 6), CurveChart.Range(0, 100)));
        Bitmap bitmap = chart.Draw();

        int band = chart.BandHeightOf();
        List<Point> red = chart.PlotPixels(bitmap, Color.Red);
        List<Point> lime = chart.PlotPixels(bitmap, Color.Lime);
        Assert.True(red.Count >= 99, "the line is drawn: " + red.Count);
        Assert.All(red, p => Assert.InRange(p.Y, chart.Top0, chart.Top0 + band - 1));
        // A rising series ends higher on screen than it starts.
        Assert.True(red.Where(p => p.X == red.Max(q => q.X)).Min(p => p.Y) < red.Where(p => p.X == red.Min(q => q.X)).Max(p => p.Y) - band / 2);
        Assert.NotEmpty(lime);
        // Band 0 spans Top0 to Top0 + band − 1, and band 1 starts at Top0 + band + 8, so 8 px
        // separate the bands.
        Assert.All(lime, p => Assert.InRange(p.Y, chart.Top0 + band + 8, chart.Top0 + 2 * band + 7));
        // Dots are not joined: no column holds the run a line draws between the values 0 and 6.
        Assert.True(lime.GroupBy(p => p.X).Max(c => c.Count()) < 20);
        Assert.Empty(chart.PlotPixels(bitmap, Color.Blue));
    }

    [Fact]
    public void WheelZoomsTheBandUnderTheMouseAndTimeInTheScrollStrip()
    {
        CurveChart chart = CurveChart.OneRedLine();
        chart.AutoFitY = false;
        // Fifty values from 0 to 4.9, with AutoFitY off so the band keeps the fixed range that the
        // asserts show to be ±10.
        chart.Feed(CurveChart.Range(0, 50).Select(v => v / 10));
        int before = Extent(chart.PlotPixels(chart.Draw(), Color.Red));

        // One wheel notch of 120 over the plot divides the range under the mouse by 1.2, so ±10
        // becomes ±8.333.
        chart.Wheel(chart.Left0 + 100, chart.Top0 + 50, 120);
        Assert.Equal(10 / 1.2, chart.Columns[0].Maximum, 6);
        Assert.Equal(-10 / 1.2, chart.Columns[0].Minimum, 6);

        // The same notch over the scroll strip zooms time instead: the 50 points that spanned 49
        // px now span 98, two px per sample.
        chart.Wheel(chart.Left0 + 10, chart.StripMiddle, 120);
        Assert.Equal(49, before);
        Assert.Equal(98, Extent(chart.PlotPixels(chart.Draw(), Color.Red)));
    }

    [Fact]
    public void CtrlASpreadsThePointsOverThePlot()
    {
        CurveChart chart = CurveChart.OneRedLine();
        chart.Feed(CurveChart.Range(0, 10));
        // Ten points first sit one px apart, 9 px from first to last.
        Assert.Equal(9, Extent(chart.PlotPixels(chart.Draw(), Color.Red)));

        Assert.True(chart.Key(Keys.A | Keys.Control).Handled);

        // Ctrl+A gives each of the 9 gaps (Viewport − 1) / 9 px with integer division; for a
        // Viewport of 500 that is 55 px, an extent of 495.
        int cell = (chart.Viewport - 1) / 9;
        Assert.Equal(9 * cell, Extent(chart.PlotPixels(chart.Draw(), Color.Red)));
    }

    [Fact]
    public void AutoFitKeepsEachBatchAcrossThePlotAndWithinTheRange()
    {
        CurveChart chart = CurveChart.OneRedLine();
        chart.AutoFitX = true;

        // The range widens to hold 1000 to 1009, and the ten points spread across nearly the whole
        // viewport.
        chart.Feed(CurveChart.Range(1000, 10));
        Assert.True(chart.Columns[0].Minimum < 1000 && chart.Columns[0].Maximum > 1009);
        Assert.True(Extent(chart.PlotPixels(chart.Draw(), Color.Red)) > chart.Viewport - 10);

        // The second batch widens the range to hold both batches, and all 40 points still spread
        // across the plot.
        chart.Feed(CurveChart.Range(3000, 30));
        Assert.True(chart.Columns[0].Minimum < 1000 && chart.Columns[0].Maximum > 3029);
        Assert.True(Extent(chart.PlotPixels(chart.Draw(), Color.Red)) > chart.Viewport - 40);
    }

    [Fact]
    public void DraggingTheThumbScrollsBackThroughTheData()
    {
        CurveChart chart = CurveChart.OneRedLine();
        chart.AutoFitY = false;
        // A range of −10 to 110, by the argument order the pan test also uses, keeps the 0 run in
        // the lower half of the band and the 100 run in the upper half.
        chart.SetRange(0, 110, -10);
        chart.ThumbColor = Color.Yellow;
        chart.ThumbHighlightColor = Color.Orange;
        // 500 zeros then 500 hundreds; at the end of the data only the newest samples are drawn,
        // so only the 100 run shows.
        chart.Feed(Enumerable.Repeat(0d, 500));
        chart.Feed(Enumerable.Repeat(100d, 500));

        // Scrolled to the end: only the later values show, and the thumb sits at the right.
        Bitmap bitmap = chart.Draw();
        List<Point> red = chart.PlotPixels(bitmap, Color.Red);
        List<int> thumb = Thumb(chart, bitmap, Color.Yellow);
        Assert.True(red.Max(p => p.Y) < chart.Top0 + chart.BandHeightOf() / 2);
        Assert.True(thumb.Min() > chart.Left0 + chart.Viewport / 2);

        // Pressing the thumb's middle and dragging it to the left edge, with the button still
        // held, scrolls back to the start: only the zeros show and the thumb is drawn in the
        // highlight colour within 5 px of the left.
        chart.Press(MouseButtons.Left, (thumb.Min() + thumb.Max()) / 2, chart.StripMiddle);
        chart.MoveTo(MouseButtons.Left, chart.Left0, chart.StripMiddle);
        bitmap = chart.Draw();
        Assert.True(chart.PlotPixels(bitmap, Color.Red).Min(p => p.Y) > chart.Top0 + chart.BandHeightOf() / 2);
        Assert.True(Thumb(chart, bitmap, Color.Orange).Min() < chart.Left0 + 5);
    }

    [Fact]
    public void DraggingThePlotPansBackInTimeAndMovesTheBandRange()
    {
        CurveChart chart = CurveChart.OneRedLine();
        chart.AutoFitY = false;
        chart.SetRange(0, 1000, 0);
        chart.Feed(CurveChart.Range(0, 1000));
        int newest = RightEndY(chart);

        // Dragging 100 px right brings the values 100 samples earlier to the right edge.
        chart.Drag(MouseButtons.Left, chart.Left0 + 10, chart.Top0 + 50, chart.Left0 + 110, chart.Top0 + 50);
        // Over a range of 0 to 1000 drawn on band − 1 px, 100 samples of rising data are worth 100
        // × (band − 1) / 1000 px, about 20 px for a 201 px band; the newest point drops that far,
        // allowing 2 px either way for rounding.
        Assert.InRange(RightEndY(chart) - newest, 100 * (chart.BandHeightOf() - 1) / 1000 - 2, 100 * (chart.BandHeightOf() - 1) / 1000 + 2);

        // Dragging down moves the band's range up by the same share of its height.
        chart.Drag(MouseButtons.Left, chart.Left0 + 10, chart.Top0 + 50, chart.Left0 + 10, chart.Top0 + 80);
        // A 30 px drag down shifts the range by 30 of the band's band − 1 px: for a 201 px band,
        // Maximum becomes 1000 + 30 × 1000 / 200 = 1150.
        Assert.Equal(1000 + 30 * 1000.0 / (chart.BandHeightOf() - 1), chart.Columns[0].Maximum, 6);
    }

    [Fact]
    public void RightDragCutsTheRawValuesUnderTheBox()
    {
        CurveChart chart = CurveChart.OneRedLine();
        chart.Feed(CurveChart.Range(0, 2000));
        chart.Key(Keys.A | Keys.Control);
        // Raw values per pixel, rounded up; for a Viewport of 800, step is 3, a bucket holds 6 raw
        // values, and the box below should give first 30 and last 65.
        int step = (int)Math.Ceiling(2000.0 / chart.Viewport);
        int first = -1, last = -1;
        chart.RangeChanged += (sender, a, b) => { first = a; last = b; };

        int y = chart.Top0 + 20;
        chart.Press(MouseButtons.Right, chart.Left0 + 10, y);
        chart.MoveTo(MouseButtons.Right, chart.Left0 + 20, y);
        Bitmap bitmap = chart.Draw();
        // While the right button is held, the box from 10 to 20 px is drawn brighter than the plot
        // outside it, which is checked at 15 px and at 60 px.
        Assert.True(bitmap.GetPixel(chart.Left0 + 15, y).GetBrightness() > bitmap.GetPixel(chart.Left0 + 60, y).GetBrightness());
        chart.Release(MouseButtons.Right, chart.Left0 + 20, y);

        // Points 10..20 are the buckets 5..10 of 2 * step raw values each.
        Assert.Equal(2 * step * 5, first);
        Assert.Equal(2 * step * 11 - 1, last);
        // The raw values fed were 0 to 1999, so each equals its index and the cut's ends must
        // equal first and last.
        List<double> cut = chart.Series[0].RawValues.GetRange(first, last - first + 1);
        Assert.Equal(2 * step * 5, cut[0]);
        Assert.Equal(2 * step * 11 - 1, cut.Last());
    }

    /// <summary>
    /// Topmost red pixel in the rightmost red column, the screen y of the newest point; a larger y
    /// means a lower value.
    /// </summary>
    private static int RightEndY(CurveChart chart)
    {
        List<Point> red = chart.PlotPixels(chart.Draw(), Color.Red);
        return red.Where(p => p.X == red.Max(q => q.X)).Min(p => p.Y);
    }

    private static int Extent(List<Point> pixels)
    {
        // Enumerable.Max throws on an empty list, so a series that draws nothing fails here
        // instead of reading 0.
        return pixels.Max(p => p.X) - pixels.Min(p => p.X);
    }

    private static List<int> Thumb(CurveChart chart, Bitmap bitmap, Color color)
    {
        // Scans the whole control width on the strip's middle row for pixels of exactly this
        // colour, so a thumb drawn in the other colour gives an empty list.
        return Enumerable.Range(0, chart.Width).Where(x => bitmap.GetPixel(x, chart.StripMiddle).ToArgb() == color.ToArgb()).ToList();
    }
}
