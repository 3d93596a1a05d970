using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : System.Windows.Forms.Control
{
    /// <summary>
    /// Recomputes horizontal sampling under the Series lock. stepCount is how many points share one
    /// pixel column and cellWidth is pixels per point; one of them is always 1 on exit.
    /// </summary>
    private void RebuildSeries(bool grow = false)
    {
        lock (Series)
        {
            // More points than pixels: sample down. For example, 1000 points in 400 px gives
            // stepCount = ceil(2.5) = 3.
            if (rawCount > viewportWidth)
            {
                cellWidth = 1;
                // With grow set, the current step grows by 10% rounded up instead, so a step of 1
                // becomes 2 and 10 becomes 11; it never stays the same while positive.
                if (grow)
                    stepCount = (int)Math.Ceiling(stepCount * 1.1);
                else
                    stepCount = (int)Math.Ceiling((double)rawCount / viewportWidth);
            }
            else if (rawCount == viewportWidth)
            {
                cellWidth = 1;
                stepCount = 1;
            }
            else
            {
                // Fewer points than pixels: spread them so the first and last points land on the
                // edges. For example, 5 points in 400 px gives floor(399 / 4) = 99 px each.
                stepCount = 1;
                // Guards the division by rawCount - 1, which is zero for a single point.
                if (viewportWidth == 1 || rawCount == 1)
                    cellWidth = 1;
                else
                    cellWidth = (int)Math.Floor((viewportWidth - 1d) / (rawCount - 1L));
            }
            // The old offset may not fit the new sampling, so scrolling restarts at the left
            // before the buckets are rebuilt.
            scrollOffset = 0L;
            RebuildBuckets();
        }
    }

    /// <summary>
    /// Fits each column's Minimum/Maximum to the visible series assigned to it, where a series
    /// belongs to column i when its AxisIndex equals i.
    /// </summary>
    private void FitYRanges()
    {
        double low = 0;
        double high = 0;
        bool empty;
        for (int i = 0; i < Columns.Count; i++)
        {
            // high collects the largest Highest and low the smallest Lowest of those series. They act
            // as the upper and lower bound below.
            high = 0;
            low = 0;
            empty = true;
            for (int j = 0; j < Series.Count; j++)
            {
                if (Series[j].AxisIndex != i)
                    continue;
                if (!Series[j].IsVisible)
                    continue;

                if (empty)
                {
                    high = Series[j].Highest;
                    low = Series[j].Lowest;
                    empty = false;
                }
                else
                {
                    if (high < Series[j].Highest)
                        high = Series[j].Highest;
                    if (low > Series[j].Lowest)
                        low = Series[j].Lowest;
                }
            }

            // A column with no visible series keeps its range unchanged.
            if (empty)
                continue;

            // Clamps both bounds to ±int.MaxValue while keeping low <= high.
            if (high >= int.MaxValue)
            {
                high = int.MaxValue;
                if (low > high)
                    low = high;
            }
            if (low <= -int.MaxValue)
            {
                low = -int.MaxValue;
                if (high < low)
                    high = low;
            }

            var minmax = Columns[i].Maximum - Columns[i].Minimum;
            // When the data fills more than 2/3 of the range, the range is rebuilt at 1.5 times
            // the data span and centred on it. For example, data 0..10 gives a range of
            // -2.5..12.5. A zero-width range always takes this branch once the data has any span.
            if (high - low > minmax * 2d / 3d)
            {
                double span = high - low;
                double scaled = span * 3d / 2d;
                Columns[i].Maximum = high + (scaled - span) / 2d;
                Columns[i].Minimum = Columns[i].Maximum - scaled;
            }
            else
            {
                // Otherwise the range keeps its size and only shifts when the data leaves the
                // middle band between 1/6 and 5/6. For example, with range 0..60 the band is
                // 10..50, and data 30..55 moves the range to 12.5..72.5 to centre it.
                double upper = Columns[i].Minimum + minmax * 5d / 6d;
                double lower = Columns[i].Minimum + minmax * 1d / 6d;
                if (high > upper)
                {
                    Columns[i].Maximum = high + (minmax - (high - low)) / 2d;
                    if (Columns[i].Maximum >= int.MaxValue)
                        Columns[i].Maximum = int.MaxValue;
                    Columns[i].Minimum = Columns[i].Maximum - minmax;
                }
                else if (low < lower)
                {
                    Columns[i].Minimum = low - (minmax - (high - low)) / 2d;
                    if (Columns[i].Minimum <= -int.MaxValue)
                        Columns[i].Minimum = -int.MaxValue;
                    Columns[i].Maximum = Columns[i].Minimum + minmax;
                }
            }

            // Final clamp. It can shrink a shifted range when it hits ±int.MaxValue.
            if (Columns[i].Maximum >= int.MaxValue)
                Columns[i].Maximum = int.MaxValue;
            if (Columns[i].Minimum <= -int.MaxValue)
                Columns[i].Minimum = -int.MaxValue;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // components is released only on an explicit Dispose; the base class is disposed in both
        // cases.
        if (disposing)
        {
            if (components != null)
                components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void ApplyDefaultSize()
    {
        // Layout is suspended so that setting the size does not trigger a layout pass.
        // ResumeLayout(false) then also skips the pending one.
        SuspendLayout();

        Size = new System.Drawing.Size(600, 300);

        base.ResumeLayout(false);
    }

    private void RaiseAxisTooMuch()
    {
        // axisTooMuchHandler is invoked without a null check, so it must be assigned before this
        // runs.
        axisTooMuchHandler(this, AxisError.AxisTooMuch);
    }

    internal static Delegate CombineDelegates(Delegate b, Delegate e)
    {
        return Delegate.Combine(b, e);
    }

    internal static Delegate RemoveDelegate(Delegate b, Delegate e)
    {
        return Delegate.Remove(b, e);
    }

    internal static void InitializeArrayFromHandle(Array b, RuntimeFieldHandle e)
    {
        RuntimeHelpers.InitializeArray(b, e);
    }

    internal static object CreateObject()
    {
        return new object();
    }

    internal static Font CreateFont(string b, float e, GraphicsUnit s)
    {
        return new Font(b, e, s);
    }

    internal void SetFont(Font b)
    {
        base.Font = b;
    }

    internal static void SetBackColor(Control b, Color e)
    {
        b.BackColor = e;
    }

    /// <summary>
    /// e must be false on entry. Monitor.Enter sets it to true only once the lock is taken, so the
    /// caller can call ExitLock in a finally block only when e is true.
    /// </summary>
    internal static void EnterLock(object b, ref bool e)
    {
        Monitor.Enter(b, ref e);
    }

    internal static void ExitLock(object b)
    {
        Monitor.Exit(b);
    }

    internal Font GetFont()
    {
        return base.Font;
    }

    internal static ArgumentOutOfRangeException CreateArgumentOutOfRange(string b)
    {
        return new ArgumentOutOfRangeException(b);
    }

    internal static int GetWidth(Control b)
    {
        return b.Width;
    }

    internal static Point GetLocation(MouseEventArgs b)
    {
        return b.Location;
    }

    internal static int GetHeight(Control b)
    {
        return b.Height;
    }

    internal static bool FocusControl(Control b)
    {
        return b.Focus();
    }

    internal static MouseButtons GetMouseButton(MouseEventArgs b)
    {
        return b.Button;
    }

    internal static Keys GetModifierKeys()
    {
        return Control.ModifierKeys;
    }

    internal static int GetWheelDelta(MouseEventArgs b)
    {
        return b.Delta;
    }

    internal static double RoundValue(double b)
    {
        return Math.Round(b);
    }

    internal static Keys GetKeyData(KeyEventArgs b)
    {
        return b.KeyData;
    }

    internal static void SetHandled(KeyEventArgs b, bool e)
    {
        b.Handled = e;
    }

    internal static Graphics GetGraphics(PaintEventArgs b)
    {
        return b.Graphics;
    }

    internal static Thread CreateThread(ThreadStart b)
    {
        return new Thread(b);
    }

    internal static void StartThread(Thread b)
    {
        b.Start();
    }

    internal static Encoding GetDefaultEncoding()
    {
        return Encoding.Default;
    }

    internal static byte[] GetBytes(Encoding b, string e)
    {
        return b.GetBytes(e);
    }

    internal static Font GetControlFont(Control b)
    {
        return b.Font;
    }

    internal static int GetFontHeight(Font b)
    {
        return b.Height;
    }

    internal static double CeilingValue(double b)
    {
        return Math.Ceiling(b);
    }

    internal static long AbsLong(long b)
    {
        return Math.Abs(b);
    }

    internal static string ConcatFour(string b, string e, string s, string t)
    {
        return b + e + s + t;
    }

    internal static string ConcatTwo(string b, string e)
    {
        return b + e;
    }

    internal static string ConcatArray(string[] b)
    {
        return string.Concat(b);
    }

    internal static float GetFontSize(Font b)
    {
        return b.Size;
    }

    internal static Pen CreatePen(Color b, float e)
    {
        return new Pen(b, e);
    }

    internal static void SetDashPattern(Pen b, float[] e)
    {
        b.DashPattern = e;
    }

    internal static void DrawLineSegment(Graphics b, Pen e, Point s, Point t)
    {
        b.DrawLine(e, s, t);
    }

    internal static void DisposeObject(IDisposable b)
    {
        b.Dispose();
    }

    internal static SolidBrush CreateSolidBrush(Color b)
    {
        return new SolidBrush(b);
    }

    internal static void FillRect(Graphics b, Brush e, Rectangle s)
    {
        b.FillRectangle(e, s);
    }

    internal static void DrawTextAt(Graphics b, string e, Font s, Brush t, PointF v)
    {
        b.DrawString(e, s, t, v);
    }

    internal static void FillPolygon(Graphics b, Brush e, PointF[] s)
    {
        b.FillPolygon(e, s);
    }

    internal static double FloorValue(double b)
    {
        return Math.Floor(b);
    }

    internal static double AbsDouble(double b)
    {
        return Math.Abs(b);
    }

    internal static int GetLength(string b)
    {
        return b.Length;
    }

    internal static int MaxInt(int b, int e)
    {
        return Math.Max(b, e);
    }

    internal static double PowValue(double b, double e)
    {
        return Math.Pow(b, e);
    }

    internal static void InvalidateControl(Control b)
    {
        b.Invalidate();
    }

    internal static bool IsBold(Font b)
    {
        return b.Bold;
    }

    internal static Color GetBackColor(Control b)
    {
        return b.BackColor;
    }

    internal static Encoding GetAsciiEncoding()
    {
        return Encoding.ASCII;
    }

    internal static string GetStringFromBytes(Encoding b, byte[] e)
    {
        return b.GetString(e);
    }

    internal static Font CreateFontWithStyle(string b, float e, FontStyle s)
    {
        return new Font(b, e, s);
    }

    internal static void DrawTextRenderer(IDeviceContext b, string e, Font s, Point t, Color v)
    {
        TextRenderer.DrawText(b, e, s, t, v);
    }

    internal static Pen CreatePenFromColor(Color b)
    {
        return new Pen(b);
    }

    internal static int AbsInt(int b)
    {
        return Math.Abs(b);
    }

    internal static void DrawLineInts(Graphics b, Pen e, int s, int t, int v, int y)
    {
        b.DrawLine(e, s, t, v, y);
    }

    internal static void DrawLines(Graphics b, Pen e, Point[] s)
    {
        b.DrawLines(e, s);
    }

    internal static void SetSmoothingMode(Graphics b, SmoothingMode e)
    {
        b.SmoothingMode = e;
    }

    internal static void FillEllipse(Graphics b, Brush e, int s, int t, int v, int y)
    {
        b.FillEllipse(e, s, t, v, y);
    }

    internal static string PadLeft(string b, int e, char s)
    {
        return b.PadLeft(e, s);
    }

    internal static StringFormat GetGenericTypographic()
    {
        return StringFormat.GenericTypographic;
    }

    internal static void DrawStringWithFormat(Graphics b, string e, Font s, Brush t, PointF v, StringFormat y)
    {
        b.DrawString(e, s, t, v, y);
    }

    internal static FontFamily GetFontFamily(Font b)
    {
        return b.FontFamily;
    }

    internal static Font CreateFontFromFamily(FontFamily b, float e, FontStyle s, GraphicsUnit t)
    {
        return new Font(b, e, s, t);
    }

    internal static void SetSolidBrushColor(SolidBrush b, Color e)
    {
        b.Color = e;
    }

    internal static string ReplaceText(string b, string e, string s)
    {
        return b.Replace(e, s);
    }

    internal static bool StringEquals(string b, string e)
    {
        return b == e;
    }

    internal static double MaxOf(IEnumerable<double> b)
    {
        return b.Max();
    }

    internal static double MinOf(IEnumerable<double> b)
    {
        return b.Min();
    }

    internal static double LogValue(double b, double e)
    {
        return Math.Log(b, e);
    }

    internal static void SuspendControlLayout(Control b)
    {
        b.SuspendLayout();
    }

    internal static void SetControlSize(Control b, Size e)
    {
        b.Size = e;
    }

    internal static void ResumeControlLayout(Control b, bool e)
    {
        b.ResumeLayout(e);
    }

    public class ItemRemovedEventArgs : EventArgs
    {
        public string Label;
        public Color Color;
        public int Index;

        /// <summary>
        /// The title argument is stored as Label.
        /// </summary>
        public ItemRemovedEventArgs(string title, Color color, int index)
        {
            Label = title;
            Color = color;
            Index = index;
        }
    }

    public delegate void AxisTooMuchHandler(object sender, AxisError e);

    public delegate void HitTester(object sender, ItemRemovedEventArgs e);

    public delegate void DragTracker(ChartControl sender, int index1, int index2);

    public delegate void LayoutChangedHandler(object sender);

    public delegate void ChartRenderer(object sender, ItemRemovedEventArgs e);

    /// <summary>
    /// Error codes passed to AxisTooMuchHandler; AxisTooMuch is the only value.
    /// </summary>
    public enum AxisError
    {
        AxisTooMuch = 0
    }
}
