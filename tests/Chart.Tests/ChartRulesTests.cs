/*
 * Pins down the chart's scaling and reduction rules by driving a CurveChart through its public
 * calls and checking the resulting columns, series and return strings. Each case builds a fresh
 * chart, so no state carries between cases. Order within a case matters: fitting with Ctrl+A sets
 * the bucket size that later Feed calls reduce with, and IsOpen, LimitCache and CacheSize change
 * what AppendData keeps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The rules the chart's jobs rest on: the tick step, the Y autoscale, the sampling and bucket
/// reduction, and what AppendData answers for each kind of batch.
/// </summary>
public class ChartRulesTests
{
    // A chart without top head: the band is height - 12 - 51 px high (237 at 300, 537 at 600).
    [Theory]
    [InlineData(340, 0, 300, 100u)]
    [InlineData(340, 0, 600, 50u)]
    [InlineData(10, 0, 300, 5u)]
    [InlineData(99.9999999, 0, 300, 25u)]
    public void TickStepIsTheFirstNiceStepAtLeast50PxApart(double maximum, double minimum, int height, uint tickStep)
    {
        CurveChart chart = CurveChart.OneRedLine();
        chart.Height = height;
        chart.SetRange(0, maximum, minimum);

        // At 340 units over 237 px, 50 px covers about 71.7 units, so 100 is the first step that
        // fits. At 537 px the same 50 px covers about 31.7 units, which gives 50.
        Assert.Equal(tickStep, chart.Columns[0].TickStep);
        // StartIndex is the maximum rounded to the nearest whole number, so 99.9999999 gives 100.
        Assert.Equal((int)Math.Round(maximum), chart.Columns[0].StartIndex);
    }

    [Fact]
    public void TickStepFollowsAHeadShownJustNow()
    {
        // 110 needs step 25 in the 237 px band, 50 in the 209 px band under a 40 px top head.
        CurveChart chart = CurveChart.OneRedLine();
        chart.SetRange(0, 110, 0);
        Assert.Equal(25u, chart.Columns[0].TickStep);

        // Setting ShowTopHead alone, with no new SetRange call, must recompute the step.
        chart.ShowTopHead = true;
        Assert.Equal(50u, chart.Columns[0].TickStep);
    }

    [Theory]
    [InlineData(-10, 10, 0, 100, -25, 125)]
    [InlineData(0, 60, 30, 55, 12.5, 72.5)]
    [InlineData(0, 60, 2, 20, -19, 41)]
    [InlineData(0, 60, 20, 40, 0, 60)]
    public void YAutoscaleWidensToOneAndAHalfSpansOrShiftsToCentreTheData(double min, double max, int low, int high, double newMin, double newMax)
    {
        // The hidden second series is fed values of plus and minus 1e6, so the expected range
        // shows that autoscale ignores series that are not visible.
        CurveChart chart = new CurveChart(1, Tuple.Create("a", Color.Red, 1, 0), Tuple.Create("hidden", Color.Blue, 1, 0));
        chart.SetSeriesVisible(1, false);
        chart.SetRange(0, max, min);

        // The midpoint adds no new extreme, so only low and high shape the range.
        chart.Feed(new double[] { low, high, (low + high) / 2.0 }, new double[] { -1e6, 1e6, 0 });

        // Data wider than the range widens it to 1.5 times the data span around the data's centre,
        // so 0..100 gives -25..125. Data that fits keeps the span and is shifted to centre it, so
        // 2..20 in 0..60 gives -19..41. Data that is already centred leaves the range as it is.
        Assert.Equal(newMin, chart.Columns[0].Minimum, 6);
        Assert.Equal(newMax, chart.Columns[0].Maximum, 6);
    }

    [Fact]
    public void FittingSamplesDownToOneBucketPerTwoPixelsWithTheTailPending()
    {
        CurveChart chart = CurveChart.OneRedLine();
        int count = 4 * chart.Viewport + 5;
        chart.Feed(CurveChart.Range(0, count));

        chart.Key(Keys.A | Keys.Control);

        // The bucket is twice the values per pixel, rounded up. A viewport of 100 with 405 values
        // gives 2 × 5 = 10.
        int bucket = 2 * (int)Math.Ceiling((double)count / chart.Viewport);
        DataSeries series = chart.Series[0];
        // Each full bucket becomes two points, its minimum and its maximum. The leftover values
        // wait as pending.
        Assert.Equal(2 * (count / bucket), series.YValues.Count);
        Assert.Equal(count % bucket, series.PendingValues.Count);
        // On rising data each bucket's minimum is its first value and its maximum its last, so a
        // bucket of 10 gives 0, 9, 10, 19.
        Assert.Equal(new double[] { 0, bucket - 1, bucket, 2 * bucket - 1 }, series.YValues.Take(4));
    }

    [Fact]
    public void FittingOnePointKeepsItDrawn()
    {
        CurveChart chart = CurveChart.OneRedLine();
        chart.Feed(new double[] { 5 });
        chart.Key(Keys.A | Keys.Control);
        // A single value cannot fill a bucket of two, yet it must still show as red plot pixels
        // after fitting.
        Assert.NotEmpty(chart.PlotPixels(chart.Draw(), Color.Red));
    }

    [Fact]
    public void LaterBatchesReduceWholeBucketsToMinAndMaxInTimeOrder()
    {
        CurveChart chart = CurveChart.OneRedLine();
        int count = 4 * chart.Viewport;
        chart.Feed(Enumerable.Repeat(0d, count));
        chart.Key(Keys.A | Keys.Control);
        int bucket = 2 * (int)Math.Ceiling((double)count / chart.Viewport);
        int pending = chart.Series[0].PendingValues.Count;
        int drawn = chart.Series[0].YValues.Count;

        // The leading zeros first top up the pending bucket, so the rising run starts on a bucket
        // boundary.
        List<double> batch = Enumerable.Repeat(0d, bucket - pending).ToList();
        batch.AddRange(CurveChart.Range(1, bucket));
        batch.AddRange(CurveChart.Range(1, bucket).Reverse());
        batch.AddRange(new double[] { 7, 8, 9 });
        Assert.Equal("", chart.Feed(batch));

        // Each bucket yields its minimum and maximum in the order they occurred. The rising bucket
        // gives 1 then bucket, and the falling one gives bucket then 1.
        Assert.Equal(new double[] { 0, 0, 1, bucket, bucket, 1 }, chart.Series[0].YValues.Skip(drawn));
        // The three values after the last full bucket stay pending.
        Assert.Equal(new double[] { 7, 8, 9 }, chart.Series[0].PendingValues);
        // RawValues keeps every value fed, whether reduced or pending.
        Assert.Equal(count + batch.Count, chart.Series[0].RawValues.Count);
    }

    [Fact]
    public void AppendDataNamesWhatIsWrongWithABatch()
    {
        CurveChart chart = new CurveChart(1, Tuple.Create("a", Color.Red, 1, 0), Tuple.Create("b", Color.Blue, 1, 0));
        List<double> two = new List<double> { 1, 2 };

        Assert.Equal("NoSeries", chart.AppendData(new List<List<double>>()));
        Assert.Equal("EmptySeries", chart.AppendData(new List<List<double>> { new List<double>(), two }));
        Assert.Equal("SeriesCountMismatch", chart.AppendData(new List<List<double>> { two }));
        Assert.Equal("SeriesLengthMismatch", chart.AppendData(new List<List<double>> { two, new List<double> { 1 } }));
        Assert.Equal("LabelCountMismatch", chart.AppendData(new List<List<double>> { two, two }, new List<string>()));
        // None of the rejected batches stored a value.
        Assert.Empty(chart.Series[0].RawValues);

        // Without labels each value gets an empty one.
        Assert.Equal("", chart.AppendData(new List<List<double>> { two, two }));
        Assert.Equal(new double[] { 1, 2 }, chart.Series[1].RawValues);
        // Labels gets one null entry per value when no labels are passed.
        Assert.Equal(new string[] { null, null }, chart.Labels);

        // A closed chart accepts the batch and keeps nothing.
        chart.IsOpen = false;
        Assert.Equal("", chart.AppendData(new List<List<double>> { two, two }));
        // The count stays at the two values from before.
        Assert.Equal(2, chart.Series[0].RawValues.Count);

        // At the cache limit the history starts again with the new batch.
        chart.IsOpen = true;
        chart.LimitCache = true;
        chart.CacheSize = 2;
        Assert.Equal("", chart.AppendData(new List<List<double>> { new List<double> { 3 }, new List<double> { 4 } }));
        // Two values were stored and the cache holds two, so the new value clears the history and
        // only the batch's value remains.
        Assert.Equal(new double[] { 4 }, chart.Series[1].RawValues);
    }
}
