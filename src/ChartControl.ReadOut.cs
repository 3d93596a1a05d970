/*
 * Builds and paints a hover read-out for a chart: a dashed vertical line at the sample under the
 * mouse, plus a filled box listing series values and the x position. BuildReadOut turns the mouse
 * position into a sample index and the screen x of its line. It fills Annotations with rows and
 * sizes the box from the longest row and the row count. DrawReadOut then reads those shared fields
 * (cursorLineX, boxWidth, boxHeight, Annotations) to place and draw the box, so BuildReadOut must
 * run first for the drawing to match the current mouse position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void BuildReadOut()
	{
		// Both counters and rows are reset before any early return, so a cursor off the plot or
		// outside the viewport leaves an empty read-out rather than stale rows.
		this.seriesRowCount = 0;
		this.Annotations.Clear();
		this.mouseX = this.MouseLocation.X;
		if (!this.IsOverPlot)
		{
			return;
		}
		// Maps the mouse to the nearest sample by adding the scroll offset and dividing by the
		// cell width. Example: scrollOffset 100, mouseX 70, HeaderLeft 50, cellWidth 4 gives 120 /
		// 4 = 30.
		this.cursorIndex = (int)RoundValue(((double)this.scrollOffset + this.mouseX - this.HeaderLeft) / this.cellWidth);
		// Clamps past the last sample so the YValues lookups below stay in range when the mouse is
		// right of the data.
		if (this.cursorIndex > this.pointCount - 1L)
		{
			this.cursorIndex = (int)this.pointCount - 1;
		}
		// Screen x of that sample relative to the first visible one. Example: HeaderLeft 50,
		// sample 75, first 25, cellWidth 4, offset 2 gives 252.
		this.cursorLineX = this.HeaderLeft + (this.cursorIndex - this.firstVisibleIndex) * this.cellWidth + this.firstCellOffset;
		if (this.cursorLineX < this.HeaderLeft)
		{
			return;
		}
		if (this.cursorLineX >= this.viewportWidth + this.HeaderLeft)
		{
			return;
		}
		this.seriesRowCount = 0;
		this.Annotations.Add(new LabelItem("", false, this.rowHeaderColor, false));
		// maxRowBytes tracks the longest row, counted in bytes of the default encoding, and later
		// sizes the box width.
		this.maxRowBytes = GetBytes(GetDefaultEncoding(), this.Annotations[0].Text).Length;
		int visibleCount = 0;
		foreach (DataSeries series in this.Series)
		{
			if (series.IsVisible)
			{
				visibleCount++;
			}
		}
		// First height estimate, made before any rows exist: one row per visible series plus five
		// fixed rows, plus 10 px. Example: 4 visible series and font height 12 give 9 * 12 + 10 =
		// 118.
		this.boxHeight = (visibleCount + 5) * GetFontHeight(GetControlFont(this));
		this.boxHeight += 10;
		// If the full box fits above the bottom padding, every visible series is listed. Otherwise
		// only series whose point lies near the mouse are listed.
		bool allFit = this.boxHeight <= GetHeight(this) - this.BottomPadding;
		foreach (DataSeries series in this.Series)
		{
			if (!series.IsVisible)
			{
				continue;
			}
			ScaleSettings scale = this.Columns[series.AxisIndex];
			// The plot height, less the 8 px gaps between axis columns, is split equally into one
			// band per column. Example: height 400, HeaderTop 20, BottomPadding 30, 2 columns
			// gives (400 - 20 - 30 - 8) / 2 = 171.
			int bandHeight = (GetHeight(this) - this.HeaderTop - this.BottomPadding - (this.Columns.Count - 1) * 8) / this.Columns.Count;
			// Scales the value into its band with Maximum at the top. Example: range 0 to 10,
			// value 5, band 171, AxisIndex 1 gives 20 + 171 + 8 + ceil(0.5 * 170) = 284.
			long pointY = this.HeaderTop + series.AxisIndex * bandHeight + series.AxisIndex * 8 + (long)CeilingValue((scale.Maximum - series.YValues[this.cursorIndex]) / (scale.Maximum - scale.Minimum) * (bandHeight - 1));
			// The near flag is stored on the row, and DrawReadOut uses it to add a triangle
			// marker.
			bool nearMouse = AbsLong(this.MouseLocation.Y - pointY) < 20L;
			if (allFit || nearMouse)
			{
				this.Annotations.Add(new LabelItem(ConcatFour("|", series.Title, " = ", series.YValues[this.cursorIndex].ToString()), true, series.Tint, nearMouse));
				// Row 0 is the leading row and seriesRowCount counts the series rows added, so
				// seriesRowCount + 1 is always the row just added. The later seriesRowCount + 2, + 3
				// and + 4 offsets rely on this.
				if (this.maxRowBytes < GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 1].Text).Length)
				{
					this.maxRowBytes = GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 1].Text).Length;
				}
				this.seriesRowCount++;
			}
		}
		// Two header-colored rows follow the series rows, at seriesRowCount + 1 and + 2.
		this.Annotations.Add(new LabelItem("", false, this.rowHeaderColor, false));
		if (this.maxRowBytes < GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 1].Text).Length)
		{
			this.maxRowBytes = GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 1].Text).Length;
		}
		this.Annotations.Add(new LabelItem("", false, this.rowHeaderColor, false));
		if (this.maxRowBytes < GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 2].Text).Length)
		{
			this.maxRowBytes = GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 2].Text).Length;
		}
		string firstText = "";
		string lastText = "";
		// With a step of 1 the read-out shows a single x row at seriesRowCount + 3. Otherwise it
		// shows the first and last index of the block, at + 3 and + 4.
		if (this.stepCount == 1)
		{
			if (this.useInputAsX && this.cursorIndex < this.Labels.Count)
			{
				// A label is used only when useInputAsX is set and a label exists for the index.
				// Otherwise only the number is shown.
				firstText = ConcatFour(this.Labels[this.cursorIndex], "", this.cursorIndex.ToString(), "");
			}
			else
			{
				firstText = this.cursorIndex.ToString();
			}
			this.Annotations.Add(new LabelItem(ConcatTwo("³ ", firstText), false, this.rowHeaderColor, false));
			if (this.maxRowBytes < GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 3].Text).Length)
			{
				this.maxRowBytes = GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 3].Text).Length;
			}
		}
		else
		{
			int bucket = 2 * this.stepCount;
			// Integer division groups the cursor into blocks of 2 * stepCount samples. Example:
			// stepCount 3, cursorIndex 7 gives first 18 and last 23.
			int firstIndex = bucket * (this.cursorIndex / 2);
			int lastIndex = firstIndex + bucket - 1;
			// Both ends of the block need a label, or both rows fall back to plain numbers.
			if (this.useInputAsX && firstIndex < this.Labels.Count && lastIndex < this.Labels.Count)
			{
				firstText = ConcatFour(this.Labels[firstIndex], "", firstIndex.ToString(), "");
				lastText = ConcatArray(new string[]
				{
					"",
					this.Labels[lastIndex],
					"",
					lastIndex.ToString(),
					""
				});
			}
			else
			{
				firstText = firstIndex.ToString();
				lastText = ConcatTwo("", lastIndex.ToString());
			}
			this.Annotations.Add(new LabelItem(ConcatTwo("", firstText), false, this.rowHeaderColor, false));
			if (this.maxRowBytes < GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 3].Text).Length)
			{
				this.maxRowBytes = GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 3].Text).Length;
			}
			this.Annotations.Add(new LabelItem(lastText, false, this.rowHeaderColor, false));
			if (this.maxRowBytes < GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 4].Text).Length)
			{
				this.maxRowBytes = GetBytes(GetDefaultEncoding(), this.Annotations[this.seriesRowCount + 4].Text).Length;
			}
		}
		// Optional rows for cell width and block size. Each block adds three rows, and only its
		// last row is measured, through Last.
		if (this.ShowSpacingAndSampling)
		{
			if (this.cellWidth > 1)
			{
				this.Annotations.Add(new LabelItem("", false, this.rowHeaderColor, false));
				this.Annotations.Add(new LabelItem("", false, this.rowHeaderColor, false));
				this.Annotations.Add(new LabelItem(ConcatTwo(this.cellWidth.ToString(), ""), false, this.rowHeaderColor, false));
				if (this.maxRowBytes < GetBytes(GetDefaultEncoding(), this.Annotations.Last<LabelItem>().Text).Length)
				{
					this.maxRowBytes = GetBytes(GetDefaultEncoding(), this.Annotations.Last<LabelItem>().Text).Length;
				}
			}
			if (this.stepCount > 1)
			{
				this.Annotations.Add(new LabelItem("", false, this.rowHeaderColor, false));
				this.Annotations.Add(new LabelItem("", false, this.rowHeaderColor, false));
				this.Annotations.Add(new LabelItem(ConcatTwo("", (2 * this.stepCount).ToString()), false, this.rowHeaderColor, false));
				if (this.maxRowBytes < GetBytes(GetDefaultEncoding(), this.Annotations.Last<LabelItem>().Text).Length)
				{
					this.maxRowBytes = GetBytes(GetDefaultEncoding(), this.Annotations.Last<LabelItem>().Text).Length;
				}
			}
		}
		// Width is estimated as half the font size in pixels per byte, plus 17 px of margin.
		// Example: 20 bytes at font size 9 gives 20 * (9 / 2 = 4) + 17 = 97, then 107 after the
		// later + 10.
		this.boxWidth = this.maxRowBytes * ((int)GetFontSize(GetControlFont(this)) / 2) + 5 + 12;
		// The final height counts the rows actually added, replacing the earlier estimate.
		this.boxHeight = this.Annotations.Count * GetFontHeight(GetControlFont(this));
		this.boxHeight += 10;
		this.boxWidth += 10;
	}

	private void DrawReadOut(Graphics g)
	{
		// Collects the geometry for this paint. The line and box are drawn only if IsActive gets
		// set below.
		SelectionState state = new SelectionState();
		if (!this.IsOverPlot)
		{
			return;
		}
		// The box starts 11 px right of the cursor line and 20 px below the mouse.
		int boxX = this.cursorLineX + 11;
		int boxY = this.MouseLocation.Y + 20;
		// Shifts the box up so it ends at the bottom padding. Example: height 400, padding 30,
		// boxHeight 118, mouse Y 300 gives 320, which moves to 252.
		if (boxY + this.boxHeight > GetHeight(this) - this.BottomPadding)
		{
			boxY = GetHeight(this) - this.BottomPadding - this.boxHeight;
		}
		// Shifts the box left to keep it inside the control's right edge.
		if (boxX + this.boxWidth > GetWidth(this))
		{
			boxX = GetWidth(this) - this.boxWidth;
		}
		state.BoxLocation = new Point(boxX, boxY);
		state.MouseLocation = this.MouseLocation;
		state.Bounds = new Rectangle(boxX, boxY, this.boxWidth, this.boxHeight);
		state.Labels = this.Annotations;
		// Same viewport test as BuildReadOut. The line and box are drawn only when the cursor line is
		// within the plot.
		if (this.cursorLineX >= this.HeaderLeft && this.cursorLineX < this.viewportWidth + this.HeaderLeft)
		{
			state.StartPoint = new Point(this.cursorLineX, this.HeaderTop);
			state.EndPoint = new Point(this.cursorLineX, GetHeight(this) - this.BottomPadding);
			state.IsActive = true;
		}
		if (!state.IsActive)
		{
			return;
		}
		// Dashed line, 6 px on and 3 px off, running from HeaderTop down to the bottom padding.
		Pen pen = CreatePen(this.rulerLineColor, 1f);
		try
		{
			SetDashPattern(pen, new float[]
			{
				6f,
				3f
			});
			DrawLineSegment(g, pen, state.StartPoint, state.EndPoint);
		}
		finally
		{
			if (pen != null)
			{
				DisposeObject(pen);
			}
		}
		// The box is filled before the text is drawn so the rows paint on top of the background.
		SolidBrush boxBrush = CreateSolidBrush(this.rulerBoxBackColor);
		try
		{
			FillRect(g, boxBrush, state.Bounds);
		}
		finally
		{
			if (boxBrush != null)
			{
				DisposeObject(boxBrush);
			}
		}
		// Row index for each label. Its y is the box top plus 5 px plus row times the font height,
		// matching the row order BuildReadOut produced.
		int row = 0;
		using (List<LabelItem>.Enumerator enumerator = state.Labels.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				LabelItem item = enumerator.Current;
				// A new text brush is created and disposed for each row.
				SolidBrush textBrush = CreateSolidBrush(this.rulerBoxForeColor);
				try
				{
					DrawTextAt(g, item.Text, GetControlFont(this), textBrush, new Point
					{
						X = 5 + state.BoxLocation.X,
						Y = 5 + state.BoxLocation.Y + row * GetFontHeight(GetControlFont(this))
					});
				}
				finally
				{
					if (textBrush != null)
					{
						DisposeObject(textBrush);
					}
				}
				if (item.IsSeriesRow)
				{
					// Series rows get a 15 px colored bar at the row's mid-height, one font size
					// in from the text start.
					Pen barPen = CreatePen(item.Foreground, 6f);
					try
					{
						DrawLineSegment(g, barPen, new Point(5 + state.BoxLocation.X + (int)GetFontSize(GetControlFont(this)), 5 + state.BoxLocation.Y + row * GetFontHeight(GetControlFont(this)) + 6), new Point(5 + state.BoxLocation.X + (int)GetFontSize(GetControlFont(this)) + 15, 5 + state.BoxLocation.Y + row * GetFontHeight(GetControlFont(this)) + 6));
					}
					finally
					{
						if (barPen != null)
						{
							DisposeObject(barPen);
						}
					}
				}
				// The triangle is filled in the row's own color.
				if (item.IsNearMouse)
				{
					SolidBrush markerBrush = CreateSolidBrush(item.Foreground);
					try
					{
						// Rows near the mouse get a small left-pointing triangle, 6 px tall, just
						// before the bar position.
						PointF[] points = new PointF[]
						{
							new PointF(5 + state.BoxLocation.X + (int)GetFontSize(GetControlFont(this)) - 3, 5 + state.BoxLocation.Y + row * GetFontHeight(GetControlFont(this)) + 6 - 3),
							new PointF(5 + state.BoxLocation.X + (int)GetFontSize(GetControlFont(this)) - 3, 5 + state.BoxLocation.Y + row * GetFontHeight(GetControlFont(this)) + 6 + 3),
							new PointF(5 + state.BoxLocation.X + (int)GetFontSize(GetControlFont(this)) - 9, 5 + state.BoxLocation.Y + row * GetFontHeight(GetControlFont(this)) + 6)
						};
						FillPolygon(g, markerBrush, points);
					}
					finally
					{
						if (markerBrush != null)
						{
							DisposeObject(markerBrush);
						}
					}
				}
				// The row index advances for every label, including empty header rows, so spacing
				// follows the Annotations order.
				row++;
			}
		}
	}
}
