using System;
using System.Drawing;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    protected override void OnMouseDown(MouseEventArgs e)
    {
        // Focus lets the wheel zoom and Ctrl+A reach the chart.
        FocusControl(this);
        MouseLocation = GetLocation(e);
        DragStart = MouseLocation;
        int height = GetHeight(this);
        if (GetMouseButton(e) == MouseButtons.Left)
        {
            IsPressed = true;
            if (StripHeight > 0 && MouseLocation.X >= HeaderLeft && MouseLocation.Y >= height - BottomPadding && MouseLocation.Y < height - BottomPadding + StripHeight)
            {
                // In the scroll strip a press on the thumb drags it from the grab point; a press
                // beside it centres the thumb there.
                IsInScrollStrip = true;
                IsOnThumb = gripRect.Contains(MouseLocation);
                DragOffset = MouseLocation.X - gripRect.X;
                HandleThumbDrag(MouseLocation.X);
            }
            else
            {
                // The band under the mouse is the one a vertical drag moves.
                int bandHeight = (height - HeaderTop - BottomPadding - (Columns.Count - 1) * 8) / Columns.Count;
                ActiveIndex = MouseLocation.Y < HeaderTop ? -1 : (MouseLocation.Y - HeaderTop) / (bandHeight + 8);
            }
        }
        else if (GetMouseButton(e) == MouseButtons.Right && allowCurveCut && pointCount > 0)
        {
            IsPressedRight = true;
            IsSelecting = true;
            RangeStart = PointAt(MouseLocation.X);
            RangeEnd = RangeStart;
        }
        base.OnMouseDown(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        Point location = GetLocation(e);
        // The cursor read-out follows the mouse only over the plot.
        IsOverPlot = location.X >= HeaderLeft && location.Y >= HeaderTop && location.Y < GetHeight(this) - BottomPadding;
        IsHot = gripRect.Contains(location);
        if (IsPressed && IsInScrollStrip)
        {
            HandleThumbDrag(location.X);
        }
        else if (IsPressed)
        {
            if (allowDragX && dataWidth > viewportWidth)
            {
                // Dragging right shows earlier samples, within the data.
                scrollOffset -= location.X - DragStart.X;
                if (scrollOffset > dataWidth - viewportWidth)
                {
                    scrollOffset = dataWidth - viewportWidth;
                }
                if (scrollOffset < 0L)
                {
                    scrollOffset = 0L;
                }
            }
            if (allowDragY && ActiveIndex >= 0 && ActiveIndex < Columns.Count)
            {
                // Dragging down moves the band's range up by the same share of its height.
                ScaleSettings scale = Columns[ActiveIndex];
                int bandHeight = (GetHeight(this) - HeaderTop - BottomPadding - (Columns.Count - 1) * 8) / Columns.Count;
                double shift = (location.Y - DragStart.Y) * (scale.Maximum - scale.Minimum) / (bandHeight - 1);
                scale.Maximum += shift;
                scale.Minimum += shift;
            }
            DragStart = location;
        }
        else if (IsSelecting)
        {
            RangeEnd = PointAt(location.X);
            HasCutRange = RangeEnd != RangeStart;
        }
        MouseLocation = location;
        ArrangeItems(false);
        base.OnMouseMove(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        if (GetMouseButton(e) == MouseButtons.Left)
        {
            IsPressed = false;
            IsInScrollStrip = false;
            IsOnThumb = false;
        }
        else if (GetMouseButton(e) == MouseButtons.Right && IsSelecting)
        {
            bool cut = HasCutRange;
            int first = Math.Min(RangeStart, RangeEnd);
            int last = Math.Max(RangeStart, RangeEnd);
            IsPressedRight = false;
            IsSelecting = false;
            HasCutRange = false;
            ArrangeItems(false);
            if (cut)
            {
                // The event takes raw indices: a point is one raw value without reduction, and each
                // pair of points one bucket of 2 * stepCount raw values, as BuildReadOut shows them.
                if (stepCount > 1)
                {
                    first = 2 * stepCount * (first / 2);
                    last = 2 * stepCount * (last / 2) + 2 * stepCount - 1;
                }
                if (last > Series[0].RawValues.Count - 1)
                {
                    last = Series[0].RawValues.Count - 1;
                }
                RaiseRangeChanged(first, last);
            }
        }
        base.OnMouseUp(e);
    }

    /// <summary>
    /// The point under x, rounded as BuildReadOut rounds the cursor, within the points drawn.
    /// </summary>
    private int PointAt(int x)
    {
        int index = (int)RoundValue(((double)scrollOffset + x - HeaderLeft) / cellWidth);
        if (index > pointCount - 1L)
        {
            index = (int)pointCount - 1;
        }
        return index < 0 ? 0 : index;
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        IsHot = false;
        IsInScrollStrip = false;
        IsPressed = false;
        IsOverPlot = false;
        ArrangeItems(false);
        // Raised last so MouseLeave subscribers see cleared states and rearranged items.
        base.OnMouseLeave(e);
    }
}
