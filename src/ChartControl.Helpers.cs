/*
 * Computes how raw points map onto the viewport's pixels and fits each Y column's Minimum and
 * Maximum to its visible series; the rest is thin wrappers over framework drawing, font, lock,
 * thread, string and math calls, plus nested event-args, delegate and enum types. RebuildSeries
 * sets cellWidth and stepCount from rawCount and viewportWidth, resets scrollOffset and then calls
 * RebuildBuckets, all while holding the lock on Series. FitYRanges reads each series' AxisIndex,
 * IsVisible, Highest and Lowest and writes only the columns' bounds.
 */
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
    /// Picks one of three cases by comparing rawCount with viewportWidth. For example, 2500 points
    /// on 1000 pixels give cellWidth 1 and stepCount ceil(2.5) = 3. 11 points on 101 pixels give
    /// stepCount 1 and cellWidth floor(100 / 10) = 10.
    /// </summary>
    private void RebuildSeries(bool grow = false)
    {
        // Keeps the field writes and the bucket rebuild in one critical section for any code that
        // also locks Series.
        lock (Series)
        {
            // More points than pixels means each pixel is one cell and each step spans several
            // points.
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
                // Exactly one point per pixel.
                cellWidth = 1;
                stepCount = 1;
            }
            else
            {
                // Fewer points than pixels means each point is its own step and cells widen to
                // spread the points across the viewport. Flooring keeps the last point at or
                // inside the last pixel.
                stepCount = 1;
                // Guards the division by rawCount - 1, which is zero for a single point.
                if (viewportWidth == 1 || rawCount == 1)
                    cellWidth = 1;
                else
                    cellWidth = (int)Math.Floor((viewportWidth - 1d) / (rawCount - 1L));
            }
            // The offset goes back to the start, and RebuildBuckets runs only after cellWidth and
            // stepCount hold their new values.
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
        // These are reset for every column. Their starting values matter only when no series
        // matches, and then the column is skipped.
        double low = 0;
        double high = 0;
        bool empty;
        for (int i = 0; i < Columns.Count; i++)
        {
            // high collects the largest Highest and low the smallest Lowest of those series. They act
            // as the upper and lower bound below.
            high = 0;
            low = 0;
            // Stays true until a visible series on this column is found. The first one found seeds
            // high and low, so a series set entirely above or below zero is not pulled toward
            // zero.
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

            // A column with no visible series keeps its current bounds.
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

            // minmax is the column's current span. The branches below either widen the span or
            // keep it and slide the window.
            var minmax = Columns[i].Maximum - Columns[i].Minimum;
            // When the data fill more than two thirds of the span, the span is reset so the data
            // fill exactly two thirds, centred. For example, with high 10 and low 0, scaled is 15,
            // Maximum is 12.5 and Minimum is -2.5.
            if (high - low > minmax * 2d / 3d)
            {
                double span = high - low;
                double scaled = span * 3d / 2d;
                Columns[i].Maximum = high + (scaled - span) / 2d;
                Columns[i].Minimum = Columns[i].Maximum - scaled;
            }
            else
            {
                // Otherwise the span is kept, and the window moves only when the data leave the
                // band from one sixth to five sixths of it, so small changes do not rescale. Both
                // bounds can't leave the band at once, because that would need a data span above
                // two thirds of minmax.
                double upper = Columns[i].Minimum + minmax * 5d / 6d;
                double lower = Columns[i].Minimum + minmax * 1d / 6d;
                if (high > upper)
                {
                    // Re-centres the data in a window of the same span. For example, with Minimum
                    // 0 and Maximum 60 (upper 50), data from 30 to 55 give Maximum 72.5 and
                    // Minimum 12.5.
                    Columns[i].Maximum = high + (minmax - (high - low)) / 2d;
                    // Maximum is clamped first and Minimum is derived from it, so the span stays
                    // minmax.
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

            // The widening branch has no clamp of its own, so its bounds are limited here.
            // Clamping at this point can shrink the span.
            if (Columns[i].Maximum >= int.MaxValue)
                Columns[i].Maximum = int.MaxValue;
            if (Columns[i].Minimum <= -int.MaxValue)
                Columns[i].Minimum = -int.MaxValue;
        }
    }

    /// <summary>
    /// Releases components only on an explicit dispose, not from a finalizer, and then lets the
    /// base control release its handle.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
                components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// SuspendLayout and ResumeLayout(false) wrap the resize so no layout pass runs for it.
    /// </summary>
    private void ApplyDefaultSize()
    {
        SuspendLayout();

        Size = new System.Drawing.Size(600, 300);

        base.ResumeLayout(false);
    }

    /// <summary>
    /// Passes this control as sender and AxisTooMuch as the only error value.
    /// </summary>
    private void RaiseAxisTooMuch()
    {
        axisTooMuchHandler(this, AxisError.AxisTooMuch);
    }

    /// <summary>
    /// Delegates are immutable, so this returns a new combined delegate and leaves a and b
    /// unchanged.
    /// </summary>
    internal static Delegate CombineDelegates(Delegate a, Delegate b)
    {
        return Delegate.Combine(a, b);
    }

    /// <summary>
    /// Delegate.Remove takes out the last occurrence of value's invocation list and returns null
    /// when nothing remains.
    /// </summary>
    internal static Delegate RemoveDelegate(Delegate source, Delegate value)
    {
        return Delegate.Remove(source, value);
    }

    internal static void InitializeArrayFromHandle(Array array, RuntimeFieldHandle fieldHandle)
    {
        RuntimeHelpers.InitializeArray(array, fieldHandle);
    }

    internal static object CreateObject()
    {
        return new object();
    }

    internal static Font CreateFont(string familyName, float emSize, GraphicsUnit unit)
    {
        return new Font(familyName, emSize, unit);
    }

    internal void SetFont(Font font)
    {
        base.Font = font;
    }

    internal static void SetBackColor(Control control, Color color)
    {
        control.BackColor = color;
    }

    /// <summary>
    /// lockTaken must be false on entry. Monitor.Enter sets it to true only once the lock is taken,
    /// so the caller can call ExitLock in a finally block only when lockTaken is true.
    /// </summary>
    internal static void EnterLock(object obj, ref bool lockTaken)
    {
        // A lock taken here must be released by ExitLock on the same thread.
        Monitor.Enter(obj, ref lockTaken);
    }

    internal static void ExitLock(object obj)
    {
        // Monitor.Exit throws SynchronizationLockException if the calling thread does not hold the
        // lock.
        Monitor.Exit(obj);
    }

    internal Font GetFont()
    {
        return base.Font;
    }

    internal static ArgumentOutOfRangeException CreateArgumentOutOfRange(string paramName)
    {
        return new ArgumentOutOfRangeException(paramName);
    }

    internal static int GetWidth(Control control)
    {
        return control.Width;
    }

    internal static Point GetLocation(MouseEventArgs e)
    {
        return e.Location;
    }

    internal static int GetHeight(Control control)
    {
        return control.Height;
    }

    internal static bool FocusControl(Control control)
    {
        return control.Focus();
    }

    internal static MouseButtons GetMouseButton(MouseEventArgs e)
    {
        return e.Button;
    }

    internal static Keys GetModifierKeys()
    {
        return Control.ModifierKeys;
    }

    internal static int GetWheelDelta(MouseEventArgs e)
    {
        return e.Delta;
    }

    /// <summary>
    /// Math.Round uses banker's rounding by default, so 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    internal static double RoundValue(double value)
    {
        return Math.Round(value);
    }

    internal static Keys GetKeyData(KeyEventArgs e)
    {
        return e.KeyData;
    }

    internal static void SetHandled(KeyEventArgs e, bool handled)
    {
        e.Handled = handled;
    }

    internal static Graphics GetGraphics(PaintEventArgs e)
    {
        return e.Graphics;
    }

    internal static Thread CreateThread(ThreadStart start)
    {
        // The thread is only created here. It runs once StartThread is called.
        return new Thread(start);
    }

    internal static void StartThread(Thread thread)
    {
        thread.Start();
    }

    internal static Encoding GetDefaultEncoding()
    {
        // Encoding.Default depends on the runtime: the ANSI code page on .NET Framework and UTF-8
        // on .NET Core and later.
        return Encoding.Default;
    }

    internal static byte[] GetBytes(Encoding encoding, string text)
    {
        return encoding.GetBytes(text);
    }

    internal static Font GetControlFont(Control control)
    {
        return control.Font;
    }

    internal static int GetFontHeight(Font font)
    {
        return font.Height;
    }

    internal static double CeilingValue(double value)
    {
        return Math.Ceiling(value);
    }

    internal static long AbsLong(long value)
    {
        // Math.Abs(long.MinValue) throws OverflowException because its positive value does not fit
        // in a long.
        return Math.Abs(value);
    }

    internal static string ConcatFour(string str0, string str1, string str2, string str3)
    {
        return str0 + str1 + str2 + str3;
    }

    internal static string ConcatTwo(string str0, string str1)
    {
        return str0 + str1;
    }

    internal static string ConcatArray(string[] values)
    {
        return string.Concat(values);
    }

    internal static float GetFontSize(Font font)
    {
        return font.Size;
    }

    internal static Pen CreatePen(Color color, float width)
    {
        return new Pen(color, width);
    }

    internal static void SetDashPattern(Pen pen, float[] pattern)
    {
        // Setting DashPattern switches the pen's DashStyle to Custom.
        pen.DashPattern = pattern;
    }

    internal static void DrawLineSegment(Graphics g, Pen pen, Point pt1, Point pt2)
    {
        g.DrawLine(pen, pt1, pt2);
    }

    internal static void DisposeObject(IDisposable disposable)
    {
        disposable.Dispose();
    }

    internal static SolidBrush CreateSolidBrush(Color color)
    {
        return new SolidBrush(color);
    }

    internal static void FillRect(Graphics g, Brush brush, Rectangle rect)
    {
        g.FillRectangle(brush, rect);
    }

    internal static void DrawTextAt(Graphics g, string text, Font font, Brush brush, PointF point)
    {
        g.DrawString(text, font, brush, point);
    }

    internal static void FillPolygon(Graphics g, Brush brush, PointF[] points)
    {
        g.FillPolygon(brush, points);
    }

    internal static double FloorValue(double value)
    {
        return Math.Floor(value);
    }

    internal static double AbsDouble(double value)
    {
        return Math.Abs(value);
    }

    internal static int GetLength(string text)
    {
        return text.Length;
    }

    internal static int MaxInt(int val1, int val2)
    {
        return Math.Max(val1, val2);
    }

    internal static double PowValue(double x, double y)
    {
        return Math.Pow(x, y);
    }

    internal static void InvalidateControl(Control control)
    {
        control.Invalidate();
    }

    internal static bool IsBold(Font font)
    {
        return font.Bold;
    }

    internal static Color GetBackColor(Control control)
    {
        return control.BackColor;
    }

    internal static Encoding GetAsciiEncoding()
    {
        // ASCII encoding replaces characters above 127 with '?' when encoding.
        return Encoding.ASCII;
    }

    internal static string GetStringFromBytes(Encoding encoding, byte[] bytes)
    {
        return encoding.GetString(bytes);
    }

    internal static Font CreateFontWithStyle(string familyName, float emSize, FontStyle style)
    {
        return new Font(familyName, emSize, style);
    }

    internal static void DrawTextRenderer(IDeviceContext dc, string text, Font font, Point point, Color color)
    {
        // TextRenderer draws with GDI rather than GDI+, so text placed here can measure
        // differently from the DrawString wrappers.
        TextRenderer.DrawText(dc, text, font, point, color);
    }

    internal static Pen CreatePenFromColor(Color color)
    {
        return new Pen(color);
    }

    internal static int AbsInt(int value)
    {
        // Math.Abs(int.MinValue) throws OverflowException.
        return Math.Abs(value);
    }

    internal static void DrawLineInts(Graphics g, Pen pen, int x1, int y1, int x2, int y2)
    {
        g.DrawLine(pen, x1, y1, x2, y2);
    }

    internal static void DrawLines(Graphics g, Pen pen, Point[] points)
    {
        g.DrawLines(pen, points);
    }

    internal static void SetSmoothingMode(Graphics g, SmoothingMode mode)
    {
        g.SmoothingMode = mode;
    }

    internal static void FillEllipse(Graphics g, Brush brush, int x, int y, int width, int height)
    {
        g.FillEllipse(brush, x, y, width, height);
    }

    internal static string PadLeft(string text, int totalWidth, char paddingChar)
    {
        // Returns text unchanged when totalWidth is not greater than its length.
        return text.PadLeft(totalWidth, paddingChar);
    }

    internal static StringFormat GetGenericTypographic()
    {
        return StringFormat.GenericTypographic;
    }

    internal static void DrawStringWithFormat(Graphics g, string text, Font font, Brush brush, PointF point, StringFormat format)
    {
        g.DrawString(text, font, brush, point, format);
    }

    internal static FontFamily GetFontFamily(Font font)
    {
        return font.FontFamily;
    }

    internal static Font CreateFontFromFamily(FontFamily family, float emSize, FontStyle style, GraphicsUnit unit)
    {
        return new Font(family, emSize, style, unit);
    }

    internal static void SetSolidBrushColor(SolidBrush brush, Color color)
    {
        brush.Color = color;
    }

    internal static string ReplaceText(string text, string oldValue, string newValue)
    {
        return text.Replace(oldValue, newValue);
    }

    internal static bool StringEquals(string a, string b)
    {
        return a == b;
    }

    internal static double MaxOf(IEnumerable<double> values)
    {
        // Enumerable.Max throws InvalidOperationException on an empty sequence, and MinOf behaves
        // the same way.
        return values.Max();
    }

    internal static double MinOf(IEnumerable<double> values)
    {
        return values.Min();
    }

    internal static double LogValue(double a, double newBase)
    {
        // For example, Log(1000, 10) is 3. A negative a gives NaN.
        return Math.Log(a, newBase);
    }

    internal static void SuspendControlLayout(Control control)
    {
        control.SuspendLayout();
    }

    internal static void SetControlSize(Control control, Size size)
    {
        control.Size = size;
    }

    internal static void ResumeControlLayout(Control control, bool performLayout)
    {
        control.ResumeLayout(performLayout);
    }

    public class ItemRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// The fields are public and writable, so any handler receiving these args can change them.
        /// </summary>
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

    /// <summary>
    /// HitTester and ChartRenderer have the same signature, both carrying ItemRemovedEventArgs.
    /// </summary>
    public delegate void HitTester(object sender, ItemRemovedEventArgs e);

    public delegate void DragTracker(ChartControl sender, int index1, int index2);

    public delegate void LayoutChangedHandler(object sender);

    public delegate void ChartRenderer(object sender, ItemRemovedEventArgs e);

    public enum AxisError
    {
        /// <summary>
        /// AxisTooMuch is the only value and is what RaiseAxisTooMuch reports.
        /// </summary>
        AxisTooMuch = 0
    }
}
