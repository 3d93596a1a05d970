using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// A ChartControl set up the way the curve window sets up its chart, with its protected input
/// handlers and layout reachable from the tests, and the pixels it draws read back.
/// </summary>
public class CurveChart : ChartControl
{
    public CurveChart(int axes, params Tuple<string, Color, int, int>[] curves)
    {
        YAxisCount = axes;
        foreach (Tuple<string, Color, int, int> curve in curves)
        {
            AddSeries(curve.Item1, curve.Item2, (ChartStyle)curve.Item3, true, curve.Item4);
        }
        UseInputAsX = true;
        AllowDragY = true;
        AutoFitX = false;
        AutoFitY = true;
        IsOpen = true;
        RealtimeX = true;
        ScrollToEnd = true;
        ShowMouseValues = true;
        AllowCurveCut = true;
        HeadBackColor = Color.FromArgb(255, 10, 10, 10);
        RowHeaderLineColor = Color.FromArgb(255, 100, 130, 150);
        PlotBackColor = Color.FromArgb(255, 10, 10, 10);
        BackColor = Color.FromArgb(255, 10, 10, 10);
        ShowTopHead = false;
        AllowDragX = true;
        AllowZoomX = true;
        AllowZoomY = true;
        AllowCtrlAFit = true;
        LimitCache = false;
        Size = new Size(400, 300);
    }

    public static CurveChart OneRedLine()
    {
        return new CurveChart(1, Tuple.Create("a", Color.Red, 1, 0));
    }

    public int Left0 { get { return HeaderLeft; } }
    public int Top0 { get { return HeaderTop; } }
    public int PlotBottom { get { return Height - BottomPadding; } }
    public int StripMiddle { get { return Height - BottomPadding + StripHeight / 2; } }
    public int Viewport { get { return Width - HeaderLeft; } }

    /// <summary>
    /// Hands one batch over as the curve window's timer does: one list per curve, one time label
    /// per value.
    /// </summary>
    public string Feed(params IEnumerable<double>[] curves)
    {
        List<List<double>> data = curves.Select(c => c.ToList()).ToList();
        List<string> labels = data[0].Select(v => DateTime.Now.ToString("HH:mm:ss.fff")).ToList();
        return AppendData(data, labels);
    }

    public static IEnumerable<double> Range(int start, int count)
    {
        return Enumerable.Range(start, count).Select(i => (double)i);
    }

    public void Wheel(int x, int y, int delta)
    {
        OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, x, y, delta));
    }

    public KeyEventArgs Key(Keys keys)
    {
        KeyEventArgs e = new KeyEventArgs(keys);
        OnKeyDown(e);
        return e;
    }

    public void Drag(MouseButtons button, int x1, int y1, int x2, int y2)
    {
        OnMouseDown(new MouseEventArgs(button, 1, x1, y1, 0));
        OnMouseMove(new MouseEventArgs(button, 0, x2, y2, 0));
        OnMouseUp(new MouseEventArgs(button, 1, x2, y2, 0));
    }

    public void Press(MouseButtons button, int x, int y)
    {
        OnMouseDown(new MouseEventArgs(button, 1, x, y, 0));
    }

    public void MoveTo(MouseButtons button, int x, int y)
    {
        OnMouseMove(new MouseEventArgs(button, 0, x, y, 0));
    }

    public void Release(MouseButtons button, int x, int y)
    {
        OnMouseUp(new MouseEventArgs(button, 1, x, y, 0));
    }

    public Bitmap Draw()
    {
        Bitmap bitmap = new Bitmap(Width, Height);
        DrawToBitmap(bitmap, new Rectangle(0, 0, Width, Height));
        return bitmap;
    }

    /// <summary>
    /// The pixels of the plot area (right of the left head, between the top and bottom heads) in
    /// exactly this colour.
    /// </summary>
    public List<Point> PlotPixels(Bitmap bitmap, Color color)
    {
        List<Point> found = new List<Point>();
        for (int y = HeaderTop; y < Height - BottomPadding; y++)
        {
            for (int x = HeaderLeft; x < Width; x++)
            {
                if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                {
                    found.Add(new Point(x, y));
                }
            }
        }
        return found;
    }

    public int BandHeightOf()
    {
        return (Height - HeaderTop - BottomPadding - (Columns.Count - 1) * 8) / Columns.Count;
    }
}
