/*
 * Handles mouse-wheel zoom, the Ctrl+A fit key and painting for the chart. Wheel zoom goes one of
 * two ways. Without Ctrl, over the plot, it rescales the Y range of the axis band under the
 * cursor. With Ctrl over the plot, or anywhere over the scroll strip, it changes the horizontal
 * step or cell width and keeps the data point under the cursor in place. Both handlers that change
 * data take syncRoot and then this, always in that order. Every change ends with
 * ArrangeItems(false).
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	protected override void OnMouseWheel(MouseEventArgs e)
	{
		bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
		if (!allowZoomX && !allowZoomY)
		{
			// Neither zoom is allowed, so the base handler is skipped too.
			return;
		}
		MouseLocation = e.Location;
		if (allowZoomY && !ctrl)
		{
			Rectangle plotArea = new Rectangle(HeaderLeft, HeaderTop, Width, Height - HeaderTop - BottomPadding);
			if (plotArea.Contains(MouseLocation))
			{
				// Bands share the plot height equally, with 8-pixel gaps between them.
				int bandHeight = (Height - HeaderTop - BottomPadding - (Columns.Count - 1) * 8) / Columns.Count;
				for (int i = 0; i < Columns.Count; i++)
				{
					int top = HeaderTop + i * bandHeight + i * 8;
					Rectangle band = new Rectangle(HeaderLeft, top, Width - HeaderLeft, bandHeight);
					if (!band.Contains(MouseLocation))
					{
						continue;
					}
					ScaleSettings scale = Columns[i];
					if (e.Delta > 0)
					{
						// Zooming in narrows the range by 1.2 around its center. For example,
						// 0..120 gives half 50 and center 60, so the range becomes 10..110. Halves
						// below 0.0001 are refused.
						double half = (scale.Maximum - scale.Minimum) / 2.0 / 1.2;
						double center = scale.Maximum - (scale.Maximum - scale.Minimum) / 2.0;
						if (half >= 0.0001)
						{
							scale.Maximum = center + half;
							scale.Minimum = center - half;
							if (scale.Maximum >= int.MaxValue)
							{
								scale.Maximum = int.MaxValue;
							}
							if (scale.Minimum <= -int.MaxValue)
							{
								scale.Minimum = -int.MaxValue;
							}
						}
					}
					else if (e.Delta < 0)
					{
						// Zooming out widens the range by 1.2. For example, 0..120 becomes
						// -12..132.
						double half = 1.2 * (scale.Maximum - scale.Minimum) / 2.0;
						double center = scale.Maximum - (scale.Maximum - scale.Minimum) / 2.0;
						scale.Maximum = center + half;
						scale.Minimum = center - half;
						if (scale.Maximum >= int.MaxValue)
						{
							scale.Maximum = int.MaxValue;
						}
						if (scale.Minimum <= -int.MaxValue)
						{
							scale.Minimum = -int.MaxValue;
						}
					}
					break;
				}
				ArrangeItems(false);
			}
		}
		if (!allowZoomX || Series.Count == 0 || Series[0].RawValues.Count == 0)
		{
			base.OnMouseWheel(e);
			return;
		}
		bool inside = false;
		if (ctrl)
		{
			Rectangle plotArea = new Rectangle(HeaderLeft, HeaderTop, Width, Height - HeaderTop - BottomPadding);
			inside = plotArea.Contains(MouseLocation);
		}
		if (!inside)
		{
			Rectangle scrollArea = new Rectangle(HeaderLeft, Height - BottomPadding, Width - HeaderLeft, StripHeight);
			inside = scrollArea.Contains(MouseLocation);
		}
		// Horizontal zoom is blocked while a cut range is active and cutting is enabled.
		if (inside && (!HasCutRange || !allowCurveCut))
		{
			lock (syncRoot)
			{
				lock (this)
				{
					long oldWidth = dataWidth;
					if (e.Delta > 0)
					{
						// Zooming in first merges fewer raw points per step, in powers of two.
						// Only at step 1 does it widen each cell, up to half the plot width.
						if (stepCount > 1)
						{
							if (IsPowerOfTwo(stepCount))
							{
								stepCount /= 2;
							}
							else
							{
								stepCount = RoundDownToPowerOfTwo(stepCount);
							}
							RebuildBuckets();
						}
						else
						{
							if (!IsPowerOfTwo(cellWidth))
							{
								cellWidth = RoundUpToPowerOfTwo(cellWidth);
							}
							else if (cellWidth <= (Width - HeaderLeft) / 2)
							{
								cellWidth *= 2;
							}
							dataWidth = (pointCount - 1L) * cellWidth + 1L;
						}
					}
					else if (e.Delta < 0)
					{
						if (cellWidth > 1)
						{
							if (!IsPowerOfTwo(cellWidth))
							{
								cellWidth = RoundDownToPowerOfTwo(cellWidth);
							}
							else
							{
								cellWidth /= 2;
							}
							dataWidth = (pointCount - 1L) * cellWidth + 1L;
						}
						else if (stepCount < Series[0].RawValues.Count / 4)
						{
							if (IsPowerOfTwo(stepCount))
							{
								stepCount *= 2;
							}
							else
							{
								stepCount = RoundUpToPowerOfTwo(stepCount);
							}
							RebuildBuckets();
						}
					}
					// The scroll offset is rescaled so the cursor's data point stays put. For
					// example, old width 1000 and new width 2000 give ratio 2. With offset 100 and
					// anchor 50, that gives round(2*150)-50 = 250.
					double ratio = (double)dataWidth / oldWidth;
					int anchor = MouseLocation.X - HeaderLeft;
					if (dataWidth <= scrollOffset + viewportWidth && scrollOffset == 0)
					{
						scrollOffset = (long)Math.Round(ratio * scrollOffset);
					}
					else
					{
						scrollOffset = (long)Math.Round(ratio * (scrollOffset + anchor)) - anchor;
					}
					if (scrollOffset < 0)
					{
						scrollOffset = 0L;
					}
					ArrangeItems(false);
				}
			}
		}
		base.OnMouseWheel(e);
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		// Ctrl+A rebuilds the series and refits the Y ranges, only when raw data exists.
		if (allowCtrlAFit && e.KeyData == (Keys.A | Keys.Control) && rawCount != 0)
		{
			lock (syncRoot)
			lock (this)
			{
				RebuildSeries(false);
				FitYRanges();
				ArrangeItems(false);
				e.Handled = true;
			}
		}
		base.OnKeyDown(e);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Graphics graphics = e.Graphics;
		lock (Series)
		{
			// The control needs 10 pixels per band plus the gaps, header and padding. If it is too
			// short, all series collapse onto a single axis.
			if (Height < Columns.Count * 10 + (Columns.Count - 1) * 8 + HeaderTop + BottomPadding)
			{
				foreach (DataSeries series in Series)
				{
					series.AxisIndex = 0;
				}
				YAxisCount = 1;
				FitYRanges();
				ArrangeItems(false);
				if (axisTooMuchHandler != null)
				{
					// The notification runs on a new thread, so painting does not wait for it.
					new Thread(new ThreadStart(RaiseAxisTooMuch)).Start();
				}
			}
			DrawPlot(graphics);
			DrawAxes(graphics);
			DrawScrollBar(graphics);
			base.OnPaint(e);
		}
	}
}
