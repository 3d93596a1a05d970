/*
 * Appends batches of multi-series samples to the chart and keeps the display points that are
 * derived from them. AppendData checks a batch and returns an error code string, or an empty
 * string on success. It then stores the raw values and labels and widens each series' Highest and
 * Lowest. When stepCount is 1 it copies the values straight into YValues; otherwise it buffers
 * them in PendingValues and reduces each full bucket of 2 × stepCount values to its minimum and
 * maximum, in time order. RebuildBuckets runs the same reduction over the whole raw history, and
 * the RangeChanged accessors update their handler without a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    /// <summary>
    /// Each check returns its code before anything is changed, so a rejected batch leaves every
    /// series, label and counter as it was.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string AppendData(List<List<double>> data, List<string> labels = null)
    {
        // These flags record whether each lock was actually entered, so the finally block releases
        // only the locks that were taken.
        bool lockTaken = false;
        bool syncTaken = false;
        try
        {
            // syncRoot before this, the order of ClearSeries and every other method taking both.
            EnterLock(syncRoot, ref syncTaken);
            EnterLock(this, ref lockTaken);

            if (data.Count == 0)
            {
                return "NoSeries";
            }
            if (data[0].Count == 0)
            {
                return "EmptySeries";
            }
            // The batch must hold exactly one list per existing series, because list i is appended
            // to Series[i].
            if (data.Count != Series.Count)
            {
                return "SeriesCountMismatch";
            }

            // Every series must be as long as the first one, so that all RawValues lists stay the
            // same length and rawCount can be read from Series[0].
            int length = data[0].Count;
            foreach (List<double> values in data)
            {
                if (values.Count != length)
                {
                    return "SeriesLengthMismatch";
                }
            }

            // The sum is done in long so it cannot wrap around. For example, 2,147,483,000 stored
            // plus 1,000 new gives 2,147,484,000, which is rejected instead of turning negative.
            if ((long)Series[0].RawValues.Count + length >= int.MaxValue)
            {
                return "CapacityExceeded";
            }

            if (labels == null)
            {
                // A missing label list becomes that many null entries, so Labels still grows by
                // one entry for each raw index.
                labels = new string[length].ToList();
            }
            if (labels.Count != length)
            {
                return "LabelCountMismatch";
            }

            // Without isOpen the batch passes validation, but nothing is stored.
            if (!isOpen)
            {
                return "";
            }

            // Once the cache limit is reached, ClearSeries runs before this batch is stored.
            if (limitCache && rawCount >= CacheSize)
            {
                ClearSeries();
            }

            int seriesCount = Series.Count;
            // The first batch sets each series' range from scratch. Later batches only widen it,
            // with Highest holding the maximum and Lowest the minimum.
            if (rawCount != 0)
            {
                for (int i = 0; i < Series.Count; i++)
                {
                    if (Series[i].Highest < MaxOf(data[i]))
                    {
                        Series[i].Highest = MaxOf(data[i]);
                    }
                    if (Series[i].Lowest > MinOf(data[i]))
                    {
                        Series[i].Lowest = MinOf(data[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < Series.Count; i++)
                {
                    Series[i].Highest = MaxOf(data[i]);
                    Series[i].Lowest = MinOf(data[i]);
                }
            }

            if (autoFitY)
            {
                // FitYRanges runs after Highest and Lowest include the new batch, so the fitted
                // ranges already cover it.
                FitYRanges();
            }

            try
            {
                for (int i = 0; i < seriesCount; i++)
                {
                    // If any AddRange throws, ClearSeries wipes everything instead of leaving
                    // series of different lengths.
                    Series[i].RawValues.AddRange(data[i]);
                }
                Labels.AddRange(labels);
            }
            catch (Exception)
            {
                ClearSeries();
                return "AppendFailed";
            }
            // rawCount counts raw values, not display points.
            rawCount = Series[0].RawValues.Count;

            if (stepCount == 1)
            {
                if (autoFitX)
                {
                    // With auto-fit on the X axis the whole display is rebuilt instead of being
                    // extended.
                    RebuildSeries(false);
                }
                else
                {
                    try
                    {
                        for (int i = 0; i < seriesCount; i++)
                        {
                            Series[i].YValues.AddRange(data[i]);
                        }
                    }
                    catch (Exception)
                    {
                        ClearSeries();
                        return "AppendFailed";
                    }
                    pointCount = Series[0].YValues.Count;
                    // The width spans the gaps between points plus one. For example, 5 points with
                    // cellWidth 3 give 4 × 3 + 1 = 13. The long arithmetic keeps the product from
                    // overflowing int.
                    dataWidth = (pointCount - 1L) * cellWidth + 1L;
                    AdvanceTimeline(length);
                }
            }
            else
            {
                // Each bucket of 2 × stepCount raw values becomes two display points, its minimum
                // and its maximum. For example, stepCount 3 gives a bucket of 6.
                int bucket = 2 * stepCount;
                try
                {
                    for (int i = 0; i < seriesCount; i++)
                    {
                        Series[i].PendingValues.AddRange(data[i]);
                    }
                }
                catch (Exception)
                {
                    ClearSeries();
                    return "BufferFailed";
                }

                int pending = Series[0].PendingValues.Count;
                if (pending >= bucket)
                {
                    // Only whole buckets are consumed. For example, 14 pending values with a
                    // bucket of 6 make 2 buckets, so 12 values are consumed, 4 display points are
                    // added and 2 values stay pending.
                    int consumed = bucket * (pending / bucket);
                    // If the 2 new points per bucket would push the data past viewportWidth, the
                    // display is rebuilt instead of being extended.
                    if (autoFitX && (int)(dataWidth + 2 * (pending / bucket)) > viewportWidth)
                    {
                        RebuildSeries(false);
                    }
                    else
                    {
                        double max = 0d;
                        double min = 0d;
                        int maxIndex = 0;
                        int minIndex = 0;
                        for (int s = 0; s < seriesCount; s++)
                        {
                            List<double> buffer = Series[s].PendingValues;
                            for (int i = 0; i < buffer.Count; i++)
                            {
                                // At the start of each bucket both extremes reset to its first
                                // value, with index 0 standing for "the first position". A later
                                // value replaces an extreme only when it is strictly greater or
                                // smaller, so on ties the earlier position is kept.
                                if (i % bucket == 0)
                                {
                                    max = buffer[i];
                                    min = buffer[i];
                                    maxIndex = 0;
                                    minIndex = 0;
                                }
                                else
                                {
                                    if (max < buffer[i])
                                    {
                                        max = buffer[i];
                                        maxIndex = i;
                                    }
                                    if (min > buffer[i])
                                    {
                                        min = buffer[i];
                                        minIndex = i;
                                    }
                                }
                                // The loop also walks a trailing partial bucket, but points are
                                // emitted only when a bucket is complete.
                                if ((i + 1) % bucket == 0)
                                {
                                    // The two extremes are added in the order they occurred. If
                                    // the maximum came after the minimum, the minimum goes first,
                                    // so the drawn line keeps the direction of the raw data.
                                    if (maxIndex > minIndex)
                                    {
                                        Series[s].YValues.Add(min);
                                        Series[s].YValues.Add(max);
                                    }
                                    else
                                    {
                                        Series[s].YValues.Add(max);
                                        Series[s].YValues.Add(min);
                                    }
                                }
                            }
                            // Only whole buckets are removed, so any partial tail stays pending
                            // and is completed by a later batch.
                            buffer.RemoveRange(0, consumed);
                        }
                    }
                    pointCount = Series[0].YValues.Count;
                    dataWidth = (pointCount - 1L) * cellWidth + 1L;
                    AdvanceTimeline(2 * (pending / bucket));
                }
            }

            // frameStamp advances by the number of raw values in the batch, not by the number of
            // display points.
            frameStamp += (ulong)length;
            ArrangeItems(true);
            return "";
        }
        finally
        {
            // The locks are released in the reverse order of acquisition: this first, then
            // syncRoot.
            if (lockTaken)
            {
                ExitLock(this);
            }
            if (syncTaken)
            {
                ExitLock(syncRoot);
            }
        }
    }

    public event DragTracker RangeChanged
    {
        add
        {
            // The handler is updated without a lock. If another thread changes the field between
            // the read and the CompareExchange, the exchange returns the newer value and the loop
            // retries from it.
            DragTracker current = rangeChangedHandler;
            DragTracker previous;
            do
            {
                previous = current;
                DragTracker combined = (DragTracker)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref rangeChangedHandler, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            DragTracker current = rangeChangedHandler;
            DragTracker previous;
            do
            {
                previous = current;
                // The reduced handler replaces the old one only if the field still holds the
                // handler that was read; otherwise the loop retries.
                DragTracker reduced = (DragTracker)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref rangeChangedHandler, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }

    public void RaiseRangeChanged(int begin, int end)
    {
        // The handler is copied to a local first, so a remove on another thread between the null
        // check and the call cannot make the call use null.
        DragTracker handler = rangeChangedHandler;
        if (handler != null)
        {
            handler.Invoke(this, begin, end);
        }
    }

    /// <summary>
    /// A value counts as a power of two when LogValue(value, 2) has no fractional part.
    /// </summary>
    private bool IsPowerOfTwo(int value)
    {
        if (LogValue(value, 2d) % 1d == 0d)
        {
            return true;
        }
        return false;
    }

    private int RoundUpToPowerOfTwo(int value)
    {
        // The exponent is rounded up before PowValue raises 2 to it. RoundDownToPowerOfTwo below
        // does the same but rounds the exponent down.
        double exponent = CeilingValue(LogValue(value, 2d));
        return (int)PowValue(2d, exponent);
    }

    private int RoundDownToPowerOfTwo(int value)
    {
        double exponent = FloorValue(LogValue(value, 2d));
        return (int)PowValue(2d, exponent);
    }

    /// <summary>
    /// Only syncRoot is taken here, not this, unlike AppendData.
    /// </summary>
    private void RebuildBuckets()
    {
        bool lockTaken = false;
        try
        {
            EnterLock(syncRoot, ref lockTaken);
            try
            {
                double max = 0d;
                double min = 0d;
                int maxIndex = 0;
                int minIndex = 0;
                int bucket = 0;
                int index = 0;

                // This recomputes every display point from the full raw history in RawValues. Any
                // failure clears all series rather than leave them partly rebuilt.
                for (int s = 0; s < Series.Count; s++)
                {
                    Series[s].YValues.Clear();
                    if (stepCount == 1)
                    {
                        // With a step of 1 every raw value is a display point, so nothing stays
                        // pending.
                        Series[s].YValues.AddRange(Series[s].RawValues);
                        Series[s].PendingValues.Clear();
                    }
                    else
                    {
                        bucket = 2 * stepCount;
                        index = 0;
                        min = 0d;
                        maxIndex = 0;
                        minIndex = 0;

                        foreach (double value in Series[s].RawValues)
                        {
                            if (index % bucket == 0)
                            {
                                max = value;
                                min = value;
                                maxIndex = 0;
                                minIndex = 0;
                            }
                            else
                            {
                                if (max < value)
                                {
                                    max = value;
                                    maxIndex = index;
                                }
                                if (min > value)
                                {
                                    min = value;
                                    minIndex = index;
                                }
                            }
                            if ((index + 1) % bucket == 0)
                            {
                                // The minimum and maximum are added in the order they occurred.
                                // This test keeps the same order as the one in AppendData, so
                                // rebuilt points match points that were appended one batch at a
                                // time.
                                if (maxIndex <= minIndex)
                                {
                                    Series[s].YValues.Add(max);
                                    Series[s].YValues.Add(min);
                                }
                                else
                                {
                                    Series[s].YValues.Add(min);
                                    Series[s].YValues.Add(max);
                                }
                            }
                            index++;
                        }

                        // The tail that does not fill a bucket is copied back as the pending
                        // buffer, the same state that AppendData leaves behind. For example,
                        // rawCount 19 with bucket 8 consumes 16 and keeps 3.
                        int consumed = bucket * (int)(rawCount / bucket);
                        // The remainder is taken from rawCount, which is shared by all series;
                        // this works because AppendData keeps every RawValues list the same
                        // length.
                        int remainder = (int)rawCount % bucket;
                        // GetRange puts a new list in PendingValues, replacing the old buffer.
                        Series[s].PendingValues = Series[s].RawValues.GetRange(consumed, remainder);
                    }
                }

                // pointCount and dataWidth come from Series[0] after every series has been
                // rebuilt, using the same width formula as AppendData.
                pointCount = Series[0].YValues.Count;
                dataWidth = (pointCount - 1L) * cellWidth + 1L;
            }
            catch (Exception)
            {
                ClearSeries();
            }
        }
        finally
        {
            if (lockTaken)
            {
                ExitLock(syncRoot);
            }
        }
    }
}
