/*
 * Manages the chart's series list and view state: it removes, clears and restyles series, resets
 * sampling and axis ranges, fits the axes and advances the horizontal scroll. Most mutating
 * methods lock syncRoot first and then this, and keeping that order consistent stops these methods
 * from deadlocking each other. The same block that zeroes the scroll and sampling fields appears
 * in RemoveSeries, Reset and ClearSeries. Most changes end with ArrangeItems(false) to lay the
 * chart out again.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    public void RemoveSeries(int index)
    {
        // The series is read before it is removed, so the event can still report its title and
        // tint.
        DataSeries removed = Series[index];
        Series.RemoveAt(index);
        // The scroll and sampling state is reset only when the last series goes. firstVisibleIndex
        // 0 with lastVisibleIndex -1 gives an empty visible range, and cellWidth and stepCount
        // return to 1, not 0.
        if (Series.Count == 0)
        {
            elapsedTicks = 0L;
            scrollOffset = 0L;
            dataWidth = 0L;
            firstCellOffset = 0;
            lastCellRoom = 0;
            cellWidth = 1;
            stepCount = 1;
            firstVisibleIndex = 0;
            lastVisibleIndex = -1;
            pointCount = 0L;
            rawCount = 0L;
            visibleDataWidth = 0;
            Labels.Clear();
        }
        // Copying the handler to a local means a concurrent unsubscribe between the null check and
        // the call cannot leave a null delegate to invoke.
        HitTester handler = seriesRemovedHandler;
        if (handler != null)
        {
            ItemRemovedEventArgs args = new ItemRemovedEventArgs(removed.Title, removed.Tint, index);
            handler(this, args);
        }
    }

    public event LayoutChangedHandler Refreshed
    {
        add
        {
            // This compare-and-swap loop builds a new combined delegate from the value it read. It
            // publishes that delegate only if the field still holds the value read; otherwise it
            // retries with the newer value, so no concurrent subscription is lost.
            LayoutChangedHandler expected;
            LayoutChangedHandler current = refreshedHandler;
            do
            {
                expected = current;
                LayoutChangedHandler combined = (LayoutChangedHandler)Delegate.Combine(expected, value);
                current = Interlocked.CompareExchange(ref refreshedHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        remove
        {
            LayoutChangedHandler expected;
            LayoutChangedHandler current = refreshedHandler;
            do
            {
                expected = current;
                LayoutChangedHandler remaining = (LayoutChangedHandler)Delegate.Remove(expected, value);
                current = Interlocked.CompareExchange(ref refreshedHandler, remaining, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }

    public void Reset()
    {
        Series.Clear();
        // Refreshed fires after Series is emptied but before the layout fields below are zeroed,
        // so handlers still see the old scroll and sampling values.
        LayoutChangedHandler handler = refreshedHandler;
        if (handler != null)
        {
            handler(this);
        }
        elapsedTicks = 0L;
        scrollOffset = 0L;
        dataWidth = 0L;
        firstCellOffset = 0;
        lastCellRoom = 0;
        cellWidth = 1;
        stepCount = 1;
        firstVisibleIndex = 0;
        lastVisibleIndex = -1;
        pointCount = 0L;
        rawCount = 0L;
        visibleDataWidth = 0;
        Labels.Clear();
    }

    public void ClearSeries()
    {
        lock (syncRoot)
        {
            lock (this)
            {
                // Series objects keep their title, tint, style and axis; only their stored values
                // are dropped.
                foreach (DataSeries item in Series)
                {
                    item.RawValues.Clear();
                    item.YValues.Clear();
                    item.PendingValues.Clear();
                }
                elapsedTicks = 0L;
                scrollOffset = 0L;
                dataWidth = 0L;
                firstCellOffset = 0;
                lastCellRoom = 0;
                cellWidth = 1;
                stepCount = 1;
                firstVisibleIndex = 0;
                lastVisibleIndex = -1;
                pointCount = 0L;
                rawCount = 0L;
                visibleDataWidth = 0;
                Labels.Clear();
            }
        }
    }

    public void ResetSamplingAndRanges()
    {
        lock (syncRoot)
        {
            lock (this)
            {
                cellWidth = 1;
                stepCount = 1;
                RebuildBuckets();
                // Every axis column returns to the default range of -10 to 10.
                foreach (ScaleSettings item in Columns)
                {
                    item.Maximum = 10.0;
                    item.Minimum = -10.0;
                }
                ArrangeItems(false);
            }
        }
    }

    public void ResetRanges()
    {
        lock (syncRoot)
        {
            lock (this)
            {
                foreach (ScaleSettings item in Columns)
                {
                    item.Maximum = 10.0;
                    item.Minimum = -10.0;
                }
                ArrangeItems(false);
            }
        }
    }

    public void ResetSampling()
    {
        lock (syncRoot)
        {
            lock (this)
            {
                cellWidth = 1;
                stepCount = 1;
                RebuildBuckets();
                ArrangeItems(false);
            }
        }
    }

    public void FitY()
    {
        // With no raw samples there is nothing to fit, so the call does nothing.
        if (rawCount != 0L)
        {
            lock (this)
            {
                FitYRanges();
                ArrangeItems(false);
            }
        }
    }

    public void FitX()
    {
        if (rawCount != 0L)
        {
            // Unlike FitY, rebuilding the series also needs syncRoot, taken before this.
            lock (syncRoot)
            lock (this)
            {
                RebuildSeries(false);
                ArrangeItems(false);
            }
        }
    }

    public void SetSeriesColor(int index, Color color)
    {
        // An index at or beyond Count is ignored without raising anything.
        if (index < Series.Count)
        {
            Series[index].Tint = color;
            ArrangeItems(false);
        }
    }

    public void SetSeriesStyle(int index, ChartStyle style)
    {
        if (index < Series.Count)
        {
            Series[index].Style = style;
            ArrangeItems(false);
        }
    }

    public void SetSeriesVisible(int index, bool visible)
    {
        if (index < Series.Count)
        {
            Series[index].IsVisible = visible;
            ArrangeItems(false);
        }
    }

    public void SetSeriesAxis(int index, int column)
    {
        // The target column must be an existing axis; otherwise the assignment is skipped.
        if (index < Series.Count && column >= 0 && column < Columns.Count)
        {
            Series[index].AxisIndex = column;
            ArrangeItems(false);
        }
    }

    public void SetRange(int index, double maximum, double minimum)
    {
        if (index < 0 || index >= Columns.Count)
        {
            return;
        }
        // Only the two range writes are locked; the layout runs after the lock is released.
        lock (this)
        {
            Columns[index].Maximum = maximum;
            Columns[index].Minimum = minimum;
        }
        ArrangeItems(false);
    }

    public void AdvanceTimeline(int steps)
    {
        // When all the data fits in the viewport, or X is auto-fitted, there is nothing to scroll,
        // so the offset stays at 0.
        if (viewportWidth >= dataWidth || autoFitX)
        {
            scrollOffset = 0L;
            return;
        }
        if (!scrollToEnd)
        {
            // The offset grows by the width of the new cells, minus the free space still at the
            // right of the viewport. For example, steps 3, cellWidth 4, viewportWidth 200 and
            // visibleDataWidth 190 add 12 - 10 = 2.
            scrollOffset += steps * cellWidth - (viewportWidth - visibleDataWidth);
        }
        else
        {
            // Pins the newest samples to the right edge, e.g. dataWidth 500 and viewportWidth
            // 200 give offset 300.
            scrollOffset = dataWidth - viewportWidth;
        }
    }
}
