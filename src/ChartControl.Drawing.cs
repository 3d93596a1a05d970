/*
 * Paints a chart control as a stack of horizontal bands, one per ScaleSettings entry in Columns,
 * separated by 8-pixel gaps, with a strip below them that holds the scroll thumb. DrawPlot fills
 * the backgrounds, grid, series and cut box, DrawAxes draws the left value labels and the bottom
 * text row, and DrawScrollBar sizes and places gripRect from scrollOffset, viewportWidth and
 * dataWidth. HandleThumbDrag turns a mouse x back into scrollOffset using the gripRect width from
 * the last DrawScrollBar call. AddSeries appends a DataSeries and raises SeriesAdded. The
 * band-height formula is repeated in DrawAxes and DrawPlot, so a layout change must be made in
 * both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    /// <summary>
    /// Draws the left header column, the per-band axis segments and value labels, the band
    /// separators, the bottom strip and a row of bottom text. Columns must be non-empty, because
    /// the band height divides by Columns.Count in integer arithmetic.
    /// </summary>
    protected virtual void DrawAxes(Graphics g)
    {
        int width = GetWidth(this);
        int height = GetHeight(this);
        // The axis sits one pixel left of HeaderLeft, so the axis and its 5-pixel ticks stay
        // outside the plot area.
        int axisX = HeaderLeft - 1;

        using (SolidBrush backBrush = CreateSolidBrush(GetBackColor(this)))
        {
            // DrawPlot never fills this left column between HeaderTop and the bottom padding, so
            // it is filled here with the control's back color.
            FillRect(g, backBrush, new Rectangle(0, HeaderTop, HeaderLeft, height - HeaderTop - BottomPadding));
        }

        if (showLeftHead)
        {
            using (Font headFont = CreateFont("", 13f, GraphicsUnit.Pixel))
            using (SolidBrush headBrush = CreateSolidBrush(rowHeaderColor))
            {
                DrawTextAt(g, "", headFont, headBrush, new Point(5, HeaderTop - 30));
                if (showScrollBar)
                {
                    // This second text is placed just below the strip and is drawn only when the
                    // scroll bar is shown.
                    DrawTextAt(g, "", headFont, headBrush, new Point(5, height - BottomPadding + StripHeight - 11));
                }
            }
        }

        using (Pen gridPen = CreatePenFromColor(rowHeaderLineColor))
        {
            // Bottom edge of the strip, at height - BottomPadding + StripHeight.
            DrawLineInts(g, gridPen, HeaderLeft, height - BottomPadding + StripHeight, width, height - BottomPadding + StripHeight);
            // For example, height 600, HeaderTop 40, BottomPadding 60 and 3 columns give (600 - 40
            // - 60 - 16) / 3 = 161. The remainder pixel is left below the last band.
            int bandHeight = (height - HeaderTop - BottomPadding - (Columns.Count - 1) * 8) / Columns.Count;
            for (int i = 0; i < Columns.Count; i++)
            {
                // With the numbers above, band 2 starts at 40 + 2 * 161 + 2 * 8 = 378.
                int top = HeaderTop + i * bandHeight + i * 8;
                int bottom = top + bandHeight - 1;
                DrawLineInts(g, gridPen, axisX, top, axisX, bottom);
            }
        }

        using (Pen barPen = CreatePenFromColor(rowHeaderSegmentColor))
        {
            int bandHeight = (height - HeaderTop - BottomPadding - (Columns.Count - 1) * 8) / Columns.Count;
            for (int i = 0; i < Columns.Count; i++)
            {
                ScaleSettings scale = Columns[i];
                int bandTop = HeaderTop + i * bandHeight + i * 8;

                if (showLeftHead && showYLabels)
                {
                    // Offset that brings the first value down to a multiple of the step.
                    uint step = (uint)AbsInt(scale.StartIndex) % scale.TickStep;
                    // The first decrement moves StartIndex down to the nearest multiple of TickStep.
                    // For example, Start 47 and TickStep 10 give step 7, so 47 becomes 40. Start -13
                    // gives step 10 - 3 = 7, so -13 becomes -20. TickStep must be nonzero.
                    if (step == 0u)
                    {
                        step = scale.TickStep;
                    }
                    else if (scale.StartIndex > 0 && scale.StartIndex < scale.TickStep)
                    {
                        // When 0 < StartIndex < TickStep, the remainder already equals StartIndex.
                        // For example, 3 with step 10 gives 3, so the first decrement lands on 0.
                        step = (uint)scale.StartIndex;
                    }
                    else if (scale.StartIndex < -(long)scale.TickStep)
                    {
                        step = (uint)AbsInt(scale.StartIndex) % scale.TickStep;
                        step = scale.TickStep - step;
                    }
                    else if (scale.StartIndex < 0)
                    {
                        // This handles -TickStep < StartIndex < 0. For example, -3 with step 10
                        // gives 10 - 3 = 7, so -3 becomes -10. An exact -TickStep was already
                        // caught by the zero-remainder case.
                        step = (uint)((long)scale.TickStep + scale.StartIndex);
                    }

                    // The walk starts at StartIndex itself, so that value is labelled only if it
                    // is already a multiple of TickStep.
                    long value = scale.StartIndex;
                    // The loop walks downward from StartIndex to EndIndex and labels only
                    // multiples of TickStep.
                    while (value >= scale.EndIndex)
                    {
                        if (value % scale.TickStep == 0L)
                        {
                            // Once aligned, every later step is a full TickStep.
                            step = scale.TickStep;
                            // Maximum maps to bandTop and Minimum to bandTop + bandHeight - 1. For
                            // example, Max 100, Min 0, band 161 and value 40 give ceiling(60 / 100
                            // * 160) = 96 rows below bandTop.
                            int y = (int)(bandTop + (long)CeilingValue((scale.Maximum - value) / (scale.Maximum - scale.Minimum) * (bandHeight - 1)));
                            // The check is against the control, not the band, so a label outside
                            // its band can still be drawn if its row is between 0 and 100000.
                            if (y >= 0 && y <= 100000)
                            {
                                // showGrid hides only the 5-pixel tick mark. The number is still
                                // drawn.
                                if (!showGrid)
                                {
                                    DrawLineInts(g, barPen, axisX, y, axisX - 5, y);
                                }
                                using (SolidBrush labelBrush = CreateSolidBrush(rowHeaderColor))
                                {
                                    // PadLeft to DigitCount right-aligns the numbers. Subtracting
                                    // half the font height, plus 2, centers the text on the tick
                                    // row.
                                    DrawStringWithFormat(g, PadLeft(value.ToString(), DigitCount, ' '), GetControlFont(this), labelBrush,
                                        new Point(7, y - GetFontHeight(GetControlFont(this)) / 2 + 2), GetGenericTypographic());
                                }
                            }
                        }
                        value -= (int)step;
                    }
                }

                // Separators go only between bands, never after the last one.
                if (i < Columns.Count - 1)
                {
                    using (SolidBrush separatorBrush = CreateSolidBrush(Color.FromArgb(55, rowHeaderLineColor.R, rowHeaderLineColor.G, rowHeaderLineColor.B)))
                    {
                        // The 8-pixel height matches the gap in the band-height formula. The color
                        // is rowHeaderLineColor at alpha 55.
                        FillRect(g, separatorBrush, new Rectangle(axisX, bandTop + bandHeight, width, 8));
                    }
                }
            }

            using (SolidBrush bandBrush = CreateSolidBrush(Color.FromArgb(55, rowHeaderLineColor.R, rowHeaderLineColor.G, rowHeaderLineColor.B)))
            {
                // Fills the strip that DrawScrollBar later paints its thumb into, using the same
                // translucent tint as the separators.
                FillRect(g, bandBrush, new Rectangle(axisX, height - BottomPadding, width, StripHeight));
            }

            int baseY = height - BottomPadding + StripHeight;
            // X ticks appear only when YAxisCount is 1.
            if (showXLabels && YAxisCount == 1)
            {
                // Ticks are spaced tickSpacing apart from HeaderLeft to the right edge. For
                // example, (800 - 60) / 50 rounds up to 15 ticks.
                for (int tick = 0; tick < (int)CeilingValue((double)(width - HeaderLeft) / tickSpacing); tick++)
                {
                    DrawLineInts(g, barPen, HeaderLeft + tickSpacing * tick, baseY, HeaderLeft + tickSpacing * tick, baseY - 3);
                }
            }

            // textX accumulates measured widths, so each bottom text starts where the previous one
            // ended.
            int textX = 0;
            DrawTextAt(g, "", GetControlFont(this), CreateSolidBrush(rowHeaderColor), new Point(HeaderLeft + textX, baseY + 10));
            textX += MeasureTextWidth("", GetControlFont(this));
            Color labelColor = rowHeaderColor;
            Font labelFont = GetControlFont(this);
            int labelY = baseY + 10;
            // A cellWidth above 1 is highlighted in red bold text 5 pixels larger and raised 5
            // pixels to sit on the same line as the smaller text.
            if (cellWidth > 1)
            {
                labelColor = Color.Red;
                labelFont = CreateFontFromFamily(GetFontFamily(labelFont), GetFontSize(labelFont) + 5f, FontStyle.Bold, GraphicsUnit.Pixel);
                labelY = baseY + 5;
            }
            DrawTextAt(g, cellWidth.ToString(), labelFont, CreateSolidBrush(labelColor), new Point(HeaderLeft + textX, labelY));
            textX += MeasureTextWidth(cellWidth.ToString(), labelFont);

            DrawTextAt(g, "", GetControlFont(this), CreateSolidBrush(rowHeaderColor), new Point(HeaderLeft + textX, baseY + 10));
            textX += MeasureTextWidth("", GetControlFont(this));
            DrawTextAt(g, "", GetControlFont(this), CreateSolidBrush(rowHeaderColor), new Point(HeaderLeft + textX, baseY + 10));
            labelColor = rowHeaderColor;
            labelFont = GetControlFont(this);
            labelY = baseY + 10;
            // The same highlight rule applies when stepCount is above 1.
            if (stepCount > 1)
            {
                labelColor = Color.Red;
                labelFont = CreateFontFromFamily(GetFontFamily(labelFont), GetFontSize(labelFont) + 5f, FontStyle.Bold, GraphicsUnit.Pixel);
                labelY = baseY + 5;
            }
            textX += MeasureTextWidth("", GetControlFont(this));

            string stepText;
            if (stepCount == 1)
            {
                stepText = "";
            }
            else
            {
                // The number shown is twice stepCount. For example, stepCount 3 shows 6.
                stepText = ConcatTwo("", (2 * stepCount).ToString());
            }
            DrawTextAt(g, stepText, labelFont, CreateSolidBrush(labelColor), new Point(HeaderLeft + textX, labelY));
        }
    }

    /// <summary>
    /// Draws the head and plot backgrounds, the grid, each visible series in its band by its
    /// ChartStyle, the cut box and the cursor read-out; DrawAxes and DrawScrollBar paint over it.
    /// </summary>
    protected virtual void DrawPlot(Graphics g)
    {
        int width = GetWidth(this);
        int height = GetHeight(this);
        using (SolidBrush headBrush = CreateSolidBrush(headBackColor))
        {
            FillRect(g, headBrush, new Rectangle(0, 0, width, HeaderTop));
            FillRect(g, headBrush, new Rectangle(0, height - BottomPadding, width, BottomPadding));
        }
        using (SolidBrush plotBrush = CreateSolidBrush(plotBackColor))
        {
            FillRect(g, plotBrush, new Rectangle(HeaderLeft, HeaderTop, width - HeaderLeft, height - HeaderTop - BottomPadding));
        }

        // Runs before the series and cut-box code, which read firstVisibleIndex, lastVisibleIndex
        // and firstCellOffset.
        ComputeVisibleRange();
        // Must stay identical to DrawAxes so that series and grid lines land in the bands whose
        // labels DrawAxes draws.
        int bandHeight = (height - HeaderTop - BottomPadding - (Columns.Count - 1) * 8) / Columns.Count;
        if (showGrid)
        {
            using (Pen gridPen = CreatePenFromColor(gridColor))
            {
                // Horizontal lines at the values DrawAxes labels, vertical ones at the X ticks.
                for (int i = 0; i < Columns.Count; i++)
                {
                    ScaleSettings scale = Columns[i];
                    int bandTop = HeaderTop + i * bandHeight + i * 8;
                    // A zero step would divide by zero below and make the loop never advance.
                    if (scale.TickStep == 0u)
                    {
                        continue;
                    }
                    // Flooring aligns the start to the same multiples DrawAxes labels. For
                    // example, 47 gives 40, and -13 gives floor(-1.3) * 10 = -20.
                    for (long value = (long)FloorValue((double)scale.StartIndex / scale.TickStep) * scale.TickStep; value >= scale.EndIndex; value -= scale.TickStep)
                    {
                        int y = PlotY(scale, bandTop, bandHeight, value);
                        DrawLineInts(g, gridPen, HeaderLeft, y, width, y);
                    }
                }
                // The tickSpacing > 0 guard keeps the loop from never advancing. The lines match
                // the X tick positions drawn by DrawAxes.
                for (int x = HeaderLeft; tickSpacing > 0 && x < width; x += tickSpacing)
                {
                    DrawLineInts(g, gridPen, x, HeaderTop, x, height - BottomPadding);
                }
            }
        }

        foreach (DataSeries series in Series)
        {
            if (!series.IsVisible || series.Style == ChartStyle.None)
            {
                continue;
            }
            // AxisIndex selects the band. AddSeries resets a too-large column to 0, but negative
            // values pass through.
            ScaleSettings scale = Columns[series.AxisIndex];
            int bandTop = HeaderTop + series.AxisIndex * bandHeight + series.AxisIndex * 8;
            // The visible range is clamped to the series' own length. For example, visible 10..50
            // on 30 values gives 10..29.
            int first = Math.Max(firstVisibleIndex, 0);
            int last = Math.Min(lastVisibleIndex, series.YValues.Count - 1);
            if (last < first)
            {
                continue;
            }
            // Point k sits at the same x as BuildReadOut's cursor line for sample k.
            Point[] points = new Point[last - first + 1];
            for (int k = first; k <= last; k++)
            {
                points[k - first] = new Point(HeaderLeft + (k - firstVisibleIndex) * cellWidth + firstCellOffset, PlotY(scale, bandTop, bandHeight, series.YValues[k]));
            }
            // Saving and restoring the state keeps this series' clip and any antialiasing from
            // leaking into later series and the cut box.
            GraphicsState state = g.Save();
            g.IntersectClip(new Rectangle(HeaderLeft, bandTop, width - HeaderLeft, bandHeight));
            // A line needs at least two points. A single point of a Line series, and every
            // non-Line style, falls to the dot branch.
            if (series.Style == ChartStyle.Line && points.Length > 1)
            {
                using (Pen pen = CreatePenFromColor(series.Tint))
                {
                    DrawLines(g, pen, points);
                }
            }
            else
            {
                SetSmoothingMode(g, SmoothingMode.AntiAlias);
                using (SolidBrush brush = CreateSolidBrush(series.Tint))
                {
                    foreach (Point point in points)
                    {
                        // The 5x5 ellipse at X - 2, Y - 2 is centered on the point.
                        FillEllipse(g, brush, point.X - 2, point.Y - 2, 5, 5);
                    }
                }
            }
            g.Restore(state);
        }

        // The cut box spans the points chosen so far by the right-button drag.
        if (HasCutRange)
        {
            // Min and Max let the drag run in either direction. The x formula is the one used for
            // series points.
            int left = HeaderLeft + (Math.Min(RangeStart, RangeEnd) - firstVisibleIndex) * cellWidth + firstCellOffset;
            int right = HeaderLeft + (Math.Max(RangeStart, RangeEnd) - firstVisibleIndex) * cellWidth + firstCellOffset;
            using (SolidBrush boxBrush = CreateSolidBrush(selectionBoxColor))
            {
                // The +1 width gives a one-point range a visible 1-pixel column.
                FillRect(g, boxBrush, new Rectangle(left, HeaderTop, right - left + 1, height - HeaderTop - BottomPadding));
            }
        }

        if (showMouseValues && pointCount > 0)
        {
            // BuildReadOut runs before DrawReadOut on every paint, only while there are points.
            BuildReadOut();
            DrawReadOut(g);
        }
    }

    /// <summary>
    /// The row of value in a band, the mapping DrawAxes uses for its labels, kept within ±100000.
    /// </summary>
    private int PlotY(ScaleSettings scale, int bandTop, int bandHeight, double value)
    {
        // Ceiling rounds toward the band bottom. For example, 95.2 rows becomes 96.
        double y = bandTop + CeilingValue((scale.Maximum - value) / (scale.Maximum - scale.Minimum) * (bandHeight - 1));
        // When Maximum equals Minimum the ratio is NaN or infinite. NaN and negative infinity
        // return -100000 and positive infinity returns 100000, keeping the int cast in range.
        if (double.IsNaN(y) || y < -100000)
        {
            return -100000;
        }
        return y > 100000 ? 100000 : (int)y;
    }

    /// <summary>
    /// Sizes the scroll thumb in proportion to the visible share of the data, with a 40-pixel
    /// minimum, and places it along the strip. Its width is set to 0 when all the data fits.
    /// </summary>
    protected virtual void DrawScrollBar(Graphics g)
    {
        int overflow = 0;
        using (SolidBrush brush = CreateSolidBrush(scrollBackColor))
        {
            // gripRect is a field, and HandleThumbDrag reads its width, so this method must run
            // before a drag computes an offset.
            gripRect = new Rectangle(HeaderLeft, GetHeight(this) - BottomPadding, 0, StripHeight);
            if (scrollOffset + viewportWidth > dataWidth)
            {
                // Scrolling past the data end enlarges the denominator below, so the thumb shrinks
                // instead of running off the strip.
                overflow = (int)(scrollOffset + viewportWidth - dataWidth);
            }

            if (dataWidth == 0L)
            {
                gripRect.Width = 0;
                gripRect.X = 0;
            }
            else
            {
                // For example, viewport 700 and dataWidth 2800 give 700 / 2800 * 700 = 175 pixels.
                gripRect.Width = (int)((double)viewportWidth / (dataWidth + overflow) * viewportWidth);
                if (gripRect.Width >= viewportWidth)
                {
                    gripRect.Width = 0;
                    gripRect.X = 0;
                }
                else
                {
                    if (gripRect.Width <= 40)
                    {
                        gripRect.Width = 40;
                    }

                    if (dataWidth - visibleDataWidth != 0L)
                    {
                        // With scrollOffset 1050 and visibleDataWidth 700, the thumb moves 1050 /
                        // 2100 * (700 - 175) = 262.5 pixels, which ceils to 263 pixels right of
                        // HeaderLeft.
                        gripRect.X = (int)CeilingValue((double)scrollOffset / (dataWidth - visibleDataWidth) * (viewportWidth - gripRect.Width)) + HeaderLeft;
                    }
                    else
                    {
                        gripRect.X = 0;
                    }

                    if (gripRect.X < 0)
                    {
                        gripRect.X = 0;
                    }
                }
            }

            // Highlighted while hovered or while the pointer is on the thumb.
            SetSolidBrushColor(brush, IsHot || IsOnThumb ? thumbHighlightColor : thumbColor);
            FillRect(g, brush, gripRect);
        }
    }

    /// <summary>
    /// Inverts DrawScrollBar's thumb placement: a mouse x in the strip becomes scrollOffset, then
    /// the items are re-arranged.
    /// </summary>
    public virtual void HandleThumbDrag(int x)
    {
        int offset;
        if (IsOnThumb)
        {
            // When dragging the thumb, DragOffset keeps the grabbed point under the cursor.
            // Otherwise the thumb is centered on x.
            offset = x - HeaderLeft - DragOffset;
        }
        else
        {
            offset = x - HeaderLeft - gripRect.Width / 2;
        }

        // For example, 200 points at cellWidth 3 give 199 * 3 + 1 = 598.
        dataWidth = (pointCount - 1L) * cellWidth + 1L;
        if (viewportWidth != dataWidth && viewportWidth > gripRect.Width)
        {
            // This is the inverse of the thumb X formula, ignoring its ceiling.
            scrollOffset = (long)((double)offset / (viewportWidth - gripRect.Width) * (dataWidth - visibleDataWidth));
            // The offset is clamped to 0..dataWidth - visibleDataWidth.
            if (scrollOffset < 0L)
            {
                scrollOffset = 0L;
            }
            else if (scrollOffset > dataWidth - visibleDataWidth)
            {
                scrollOffset = dataWidth - visibleDataWidth;
            }
        }
        else
        {
            // With no room for the thumb to travel, the view snaps to the start.
            scrollOffset = 0L;
        }

        // Runs after scrollOffset is final, so the arrangement uses the clamped value.
        ArrangeItems(false);
    }

    public event ChartRenderer SeriesAdded
    {
        add
        {
            ChartRenderer current = seriesAddedHandler;
            ChartRenderer previous;
            do
            {
                previous = current;
                ChartRenderer combined = (ChartRenderer)CombineDelegates(previous, value);
                // The swap succeeds only if the field still holds previous. Otherwise the loop
                // retries with the handler another thread stored.
                current = Interlocked.CompareExchange(ref seriesAddedHandler, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            ChartRenderer current = seriesAddedHandler;
            ChartRenderer previous;
            do
            {
                previous = current;
                ChartRenderer reduced = (ChartRenderer)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref seriesAddedHandler, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }

    public void AddSeries(string title, Color color, ChartStyle style = ChartStyle.Line, bool visible = true, int column = 0)
    {
        DataSeries series = new DataSeries();
        series.XValues = new List<double>();
        series.YValues = new List<double>();
        series.RawValues = new List<double>();
        series.PendingValues = new List<double>();
        series.Title = title;
        // A title made only of spaces, tabs, CR and LF counts as blank and gets a name built from
        // the new series' index.
        if (StringEquals(ReplaceText(ReplaceText(ReplaceText(ReplaceText(title, " ", ""), "\t", ""), "\r", ""), "\n", ""), ""))
        {
            series.Title = ConcatTwo("", Series.Count.ToString());
        }
        series.Tint = color;
        series.Style = style;
        series.IsVisible = visible;
        // An out-of-range column falls back to band 0.
        if (column >= Columns.Count)
        {
            column = 0;
        }
        series.AxisIndex = column;
        Series.Add(series);

        int index = Series.Count - 1;
        // The event carries the title as passed, not the replacement name, and the index of the
        // new series.
        ItemRemovedEventArgs args = new ItemRemovedEventArgs(title, color, index);
        // Copying to a local means a handler removed on another thread cannot null the field
        // between the check and the call.
        ChartRenderer handler = seriesAddedHandler;
        if (handler != null)
        {
            handler.Invoke(this, args);
        }
    }

    /// <summary>
    /// Uses the same compare-and-swap update as SeriesAdded, on seriesRemovedHandler.
    /// </summary>
    public event HitTester SeriesRemoved
    {
        add
        {
            HitTester current = seriesRemovedHandler;
            HitTester previous;
            do
            {
                previous = current;
                HitTester combined = (HitTester)CombineDelegates(previous, value);
                current = Interlocked.CompareExchange(ref seriesRemovedHandler, combined, previous);
            }
            while ((object)current != (object)previous);
        }
        remove
        {
            HitTester current = seriesRemovedHandler;
            HitTester previous;
            do
            {
                previous = current;
                HitTester reduced = (HitTester)RemoveDelegate(previous, value);
                current = Interlocked.CompareExchange(ref seriesRemovedHandler, reduced, previous);
            }
            while ((object)current != (object)previous);
        }
    }
}
