/*
 * Lays out the chart from its flags, size and data. ArrangeItems sets the top and bottom margins,
 * splits the height into one equal band per Columns entry, snaps each scale's bounds to integers
 * and picks a tick step that grows until ticks are about 50 pixels apart. It then sizes the plot
 * and the visible data width and invalidates the control. ComputeVisibleRange turns scrollOffset,
 * cellWidth and viewportWidth into the first and last visible indices and their partial-cell
 * offsets. Text width is estimated from the byte count and the font size.
 */
using System.Drawing;
using System.Windows.Forms;

public partial class ChartControl : Control
{
  public void ArrangeItems(bool b = false)
  {
    int maxDigits = 0;
    if (showTopHead)
      HeaderTop = 40;
    else
      HeaderTop = 12;

    // The four branches cover every combination of the two flags; StripHeight is 22 only when the
    // scroll bar is shown.
    if (showBottomHead && showScrollBar)
    {
      BottomPadding = 51;
      StripHeight = 22;
    }
    if (showBottomHead && !showScrollBar)
    {
      BottomPadding = 29;
      StripHeight = 0;
    }
    if (!showBottomHead && showScrollBar)
    {
      BottomPadding = 30;
      StripHeight = 22;
    }
    if (!showBottomHead && !showScrollBar)
    {
      BottomPadding = 10;
      StripHeight = 0;
    }

    // Eight pixels separate stacked plots. An empty Columns list throws DivideByZeroException
    // here.
    int bandHeight = (GetHeight(this) - HeaderTop - BottomPadding - (Columns.Count - 1) * 8) / Columns.Count;
    int labelWidth = 0;
    foreach (ScaleSettings scale in this.Columns)
    {
      // Values within 1E-06 of an integer snap to it, so the int casts below read 4.9999999 as 5,
      // not 4.
      if (AbsDouble(scale.Maximum - FloorValue(scale.Maximum)) < 1E-06)
        scale.Maximum = FloorValue(scale.Maximum);
      else if (AbsDouble(scale.Maximum - CeilingValue(scale.Maximum)) < 1E-06)
        scale.Maximum = CeilingValue(scale.Maximum);

      if (AbsDouble(scale.Minimum - FloorValue(scale.Minimum)) < 1E-06)
        scale.Minimum = FloorValue(scale.Minimum);
      else if (AbsDouble(scale.Minimum - CeilingValue(scale.Minimum)) < 1E-06)
        scale.Minimum = CeilingValue(scale.Minimum);

      scale.Scale = scale.Maximum - scale.Minimum;
      if (AbsDouble(scale.Scale - FloorValue(scale.Scale)) < 1E-06)
        scale.Scale = FloorValue(scale.Scale);
      else if (AbsDouble(scale.Scale - CeilingValue(scale.Scale)) < 1E-06)
        scale.Scale = CeilingValue(scale.Scale);

      // Digit counts have a floor of 5, and maxDigits carries across columns, so the final
      // labelWidth fits the widest column's labels.
      int digits = MaxInt(GetLength(((int)scale.Maximum).ToString()), GetLength(((int)scale.Minimum).ToString()));
      if (digits < 5) digits = 5;
      if (maxDigits < digits) maxDigits = digits;
      labelWidth = maxDigits * ((int)GetFontSize(GetControlFont(this)) / 2);
      scale.StartIndex = (int)FloorValue(scale.Maximum);
      scale.EndIndex = (int)CeilingValue(scale.Minimum);

      scale.WholeRange = (uint)scale.Scale;
      uint step = 1U;
      uint remaining = scale.WholeRange;
      uint magnitude = 0U;
      // Counts the decimal digits of WholeRange, and magnitude becomes 10 to the power of that
      // count minus 2. For WholeRange 180 there are 3 digits, so magnitude is 10 and 180 falls in
      // [100, 250), giving step 25.
      while (remaining != 0U)
      {
        magnitude++;
        remaining /= 10U;
      }
      magnitude = (uint)PowValue(10.0, magnitude - 2U);

      if (magnitude != 0U)
      {
        if (scale.WholeRange >= 10UL * magnitude && scale.WholeRange < 25UL * magnitude)
          step = (uint)(2.5 * magnitude);
        if (scale.WholeRange >= 25UL * magnitude && scale.WholeRange < 50UL * magnitude)
          step = 5U * magnitude;
        if (scale.WholeRange >= 50UL * magnitude && scale.WholeRange < 100UL * magnitude)
          step = 10U * magnitude;
      }
      else
        step = 1U;

      // Steps through 1, 2, 5, 10, 25, then 2.5, 5 and 10 times magnitude. With step 25, range 180
      // and bandHeight 101, spacing goes 14, then 28 at step 50, then 56 at step 100, where the
      // loop stops.
      while ((int)CeilingValue((double)step * (bandHeight - 1) / (scale.Maximum - scale.Minimum)) < 50L && step < 536870911U)
      {
        if (step == 1U)
          step = 2U;
        else if (step == 2U)
          step = 5U;
        else if (step == 5U)
          step = 10U;
        else if (step == 10U)
        {
          step = 25U;
          magnitude = 10U;
        }
        else if (step == (uint)(2.5 * magnitude))
          step = 5U * magnitude;
        else if (step == 5U * magnitude)
          step = 10U * magnitude;
        else if (step == 10U * magnitude)
        {
          step = 25U * magnitude;
          magnitude *= 10U;
        }
      }

      scale.TickStep = step;
      // tickSpacing is overwritten for each column, so the last column's value remains.
      tickSpacing = (int)CeilingValue((double)step * (bandHeight - 1) / (scale.Maximum - scale.Minimum));
    }

    // The left header is the label width plus 13 pixels of margin.
    if (showLeftHead)
      HeaderLeft = labelWidth + 8 + 5;
    else
      HeaderLeft = 0;

    DigitCount = maxDigits;
    plotWidth = GetWidth(this) - HeaderLeft;
    if (plotWidth < 0) plotWidth = 0;
    plotHeight = GetHeight(this) - HeaderTop - BottomPadding;
    if (plotHeight < 0) plotHeight = 0;

    viewportWidth = GetWidth(this) - HeaderLeft;
    // Data spans pointCount cells plus one pixel; the visible part is clamped to the viewport.
    dataWidth = (pointCount - 1L) * cellWidth + 1L;
    visibleDataWidth = (int)(dataWidth - scrollOffset);
    if (visibleDataWidth > viewportWidth) visibleDataWidth = viewportWidth;

    InvalidateControl(this);
  }

  public void ComputeVisibleRange()
  {
    int first = (int)FloorValue((scrollOffset - 1.0) / cellWidth) + 1;
    firstVisibleIndex = first;
    // Cell i starts at i·cellWidth+1. With cellWidth 10 and scrollOffset 25, first is 3 and
    // offset is 5, so this steps back to the partly visible cell 2, with offset −5.
    firstCellOffset = (int)((long)first * cellWidth + 1L - scrollOffset) - 1;
    if (firstCellOffset > 0)
    {
      firstVisibleIndex--;
      firstCellOffset -= cellWidth;
    }

    // lastCellRoom is the viewport width left after the last full cell's start; if it is positive,
    // the next, partly shown cell is counted, and both are clamped to the final point.
    int last = (int)FloorValue(((double)scrollOffset + viewportWidth - 1.0) / cellWidth) + 1;
    lastVisibleIndex = last - 1;
    long lastStart = lastVisibleIndex * cellWidth + 1;
    lastCellRoom = (int)(viewportWidth - (lastStart - scrollOffset));
    if (lastCellRoom > 0)
      lastVisibleIndex++;

    if (lastVisibleIndex > pointCount - 1L)
    {
      lastVisibleIndex = (int)pointCount - 1;
      lastCellRoom = 0;
    }
  }

  protected virtual int MeasureTextWidth(string text, Font font)
  {
    // Uses the byte count, so multibyte characters count wider. Each byte adds half the font size,
    // or 2 pixels more when bold, on top of 5 pixels.
    int length = GetBytes(GetDefaultEncoding(), text).Length;
    if (IsBold(font))
      return (int)(5f + length * (GetFontSize(font) / 2f + 2f));
    return (int)(5f + length * (GetFontSize(font) / 2f));
  }

  protected virtual int GetTextLength(string text) => GetBytes(GetDefaultEncoding(), text).Length;
}
