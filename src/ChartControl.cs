/*
 * A Windows Forms chart control that holds its settings and view state. It keeps one ScaleSettings
 * per vertical axis in Columns, plus lists of series, labels and annotations. Most
 * designer-visible properties read or write a backing field. The layout-related setters (header
 * areas, scroll bar, axis labels, grid, axis count and opening) call ArrangeItems(false) to lay
 * the chart out again, while colour and behaviour setters only store the value. A thread-pool
 * timer and OnResize both lock the control itself when they touch shared fields, but YAxisCount
 * locks the Series list instead.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

[Designer("System.Windows.Forms.Design.ParentControlDesigner,   System.Design ")]
public partial class ChartControl : Control
{
	/// <summary>
	/// Columns is seeded with one entry before anything else runs, so YAxisCount reads 1 from the
	/// start and matches its DefaultValue(1).
	/// </summary>
	public ChartControl()
	{
		Columns = new List<ScaleSettings>();
		Columns.Add(new ScaleSettings());
		Series = new List<DataSeries>();
		Labels = new List<string>();
		Annotations = new List<LabelItem>();
		syncRoot = CreateObject();
		// The defaults the [DefaultValue] attributes declare.
		scrollToEnd = true;
		showMouseValues = true;
		allowCurveCut = true;
		// int.MaxValue is the largest value the field can hold, so by default the size set here
		// puts no practical bound on the cache.
		cacheSize = int.MaxValue;
		showTopHead = true;
		showLeftHead = true;
		showBottomHead = true;
		showScrollBar = true;
		showYLabels = true;
		showXLabels = true;
		allowDragX = true;
		allowDragY = true;
		allowZoomX = true;
		allowZoomY = true;
		allowCtrlAFit = true;
		thumbHighlightColor = Color.LightGray;
		thumbColor = Color.Gray;
		scrollBackColor = Color.Transparent;
		headBackColor = Color.Black;
		rowHeaderColor = Color.White;
		rowHeaderLineColor = Color.FromArgb(163, 72, 165);
		rowHeaderSegmentColor = Color.FromArgb(115, 191, 250);
		rulerBoxBackColor = Color.FromArgb(64, 64, 64);
		rulerBoxForeColor = Color.White;
		rulerLineColor = Color.White;
		// The alpha of 80 out of 255 makes the selection box a translucent white, so the plot
		// stays visible beneath it.
		selectionBoxColor = Color.FromArgb(80, 255, 255, 255);
		plotBackColor = Color.Black;
		plotForeColor = Color.White;
		showGrid = true;
		gridColor = Color.FromArgb(126, 126, 126);
		cellWidth = 1;
		stepCount = 1;
		// lastVisibleIndex starts at -1, while firstVisibleIndex keeps its default of 0.
		lastVisibleIndex = -1;
		components = new Container();
		// A due time of 0 makes the first callback fire at once, and it then repeats every 50 ms
		// on a thread-pool thread, not on the UI thread. The timer is created before the size is
		// applied, so RefreshFrame can already run while the constructor is still finishing.
		redrawTimer = new System.Threading.Timer(RefreshFrame, null, 0, 50);
		// Setting the size runs OnResize, which lays the chart out.
		ApplyDefaultSize();
	}
	/// <summary>
	/// Timer callback that runs off the UI thread. It copies frameStamp into lastFrame while
	/// holding the lock on this control. Both fields are 64-bit, so reading and writing them
	/// outside the lock could race with other code that holds the same lock.
	/// </summary>
	private void RefreshFrame(object state)
	{
		bool lockTaken = false;
		try
		{
			EnterLock(this, ref lockTaken);
			lastFrame = frameStamp;
		}
		finally
		{
			// The lock is released only when EnterLock reported that it was taken, so an exception
			// raised before the lock is acquired never releases a lock this thread does not hold.
			if (lockTaken)
			{
				ExitLock(this);
			}
		}
	}
	/// <summary>
	/// Called on every size change, including the one the constructor triggers. The usable width is
	/// the control width minus the left header. For example, a width of 800 and a HeaderLeft of 60
	/// gives a viewportWidth of 740.
	/// </summary>
	protected override void OnResize(System.EventArgs e)
	{
		bool lockTaken = false;
		try
		{
			EnterLock(this, ref lockTaken);
			viewportWidth = GetWidth(this) - HeaderLeft;
		}
		finally
		{
			if (lockTaken)
			{
				ExitLock(this);
			}
		}
		// ArrangeItems runs after the lock has been released, and base.OnResize then raises the
		// Resize event, so handlers of that event see the chart already laid out.
		ArrangeItems(false);
		base.OnResize(e);
	}
	/// <summary>
	/// Adds and removes handlers without a lock. Each pass reads the current delegate, builds a new
	/// combined delegate and stores it only if the field still holds the value that was read. If
	/// another thread changed the field in between, CompareExchange returns that newer value and
	/// the loop tries again with it.
	/// </summary>
	public event AxisTooMuchHandler AxisTooMuch
	{
		add
		{
			AxisTooMuchHandler expected;
			AxisTooMuchHandler current = axisTooMuchHandler;
			AxisTooMuchHandler combined;
			do
			{
				expected = current;
				combined = (AxisTooMuchHandler)CombineDelegates(expected, value);
				current = System.Threading.Interlocked.CompareExchange(ref axisTooMuchHandler, combined, expected);
			}
			while (current != expected);
		}
		// Mirrors add. When value is not in the list, the same delegate is written back.
		remove
		{
			AxisTooMuchHandler expected;
			AxisTooMuchHandler current = axisTooMuchHandler;
			AxisTooMuchHandler reduced;
			do
			{
				expected = current;
				reduced = (AxisTooMuchHandler)RemoveDelegate(expected, value);
				current = System.Threading.Interlocked.CompareExchange(ref axisTooMuchHandler, reduced, expected);
			}
			while (current != expected);
		}
	}
	[Description("获取或者设置纵坐标轴的数量")]
	[DefaultValue(1)]
	[Category("Customs")]
	public int YAxisCount
	{
		get
		{
			return Columns.Count;
		}
		set
		{
			// Only zero is rejected here, and the check runs before the lock is taken.
			if (value == 0)
			{
				throw CreateArgumentOutOfRange("value");
			}
			List<DataSeries> series = Series;
			bool lockTaken = false;
			try
			{
				// The lock is taken on the Series list, not on this control, so this setter is
				// serialized with other code that locks Series but not with RefreshFrame or
				// OnResize.
				EnterLock(series, ref lockTaken);
				// Growing keeps the existing entries and appends fresh ScaleSettings. For example,
				// going from 3 to 5 appends 2 new entries.
				if (value > Columns.Count)
				{
					int oldCount = Columns.Count;
					int i = 0;
					while (i < value - oldCount)
					{
						Columns.Add(new ScaleSettings());
						i++;
					}
				}
				else if (value < Columns.Count)
				{
					// Shrinking replaces Columns with a new list that holds the first value
					// entries. Going from 5 to 2 keeps indexes 0 and 1. Any code still holding the
					// old list reference keeps seeing all 5 entries.
					Columns = Columns.GetRange(0, value);
				}
			}
			finally
			{
				if (lockTaken)
				{
					ExitLock(series);
				}
			}
			// Layout is redone even when the count did not change.
			ArrangeItems(false);
		}
	}
	[Description("是否打开")]
	[DefaultValue(false)]
	[Category("Customs")]
	public bool IsOpen
	{
		get
		{
			return isOpen;
		}
		set
		{
			isOpen = value;
			// Only opening triggers a layout. Closing just clears the flag.
			if (isOpen)
				ArrangeItems(false);
		}
	}
	[Description("横坐标是否是实时模式")]
	[DefaultValue(false)]
	[Category("Customs")]
	public bool RealtimeX
	{
		get
		{
			return realtimeX;
		}
		set
		{
			realtimeX = value;
		}
	}
	[Description("是否在输入数据后将滚动条滚动至最后")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ScrollToEnd
	{
		get
		{
			return scrollToEnd;
		}
		set
		{
			scrollToEnd = value;
		}
	}
	[Description("是否跟随鼠标显示各个通道的值")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ShowMouseValues
	{
		get
		{
			return showMouseValues;
		}
		set
		{
			showMouseValues = value;
		}
	}
	[Description("是否允许右键截取曲线")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool AllowCurveCut
	{
		get
		{
			return allowCurveCut;
		}
		set
		{
			allowCurveCut = value;
			// Turning curve cutting off also clears the cut range and the selection flags, so no
			// stale selection stays active. Turning it back on does not restore them.
			if (!allowCurveCut)
			{
				RangeStart = 0;
				RangeEnd = 0;
				HasCutRange = false;
				IsSelecting = false;
			}
		}
	}
	[Description("横坐标是否自适应")]
	[DefaultValue(false)]
	[Category("Customs")]
	public bool AutoFitX
	{
		get
		{
			return autoFitX;
		}
		set
		{
			autoFitX = value;
		}
	}
	[Description("纵坐标是否自适应")]
	[DefaultValue(false)]
	[Category("Customs")]
	public bool AutoFitY
	{
		get
		{
			return autoFitY;
		}
		set
		{
			autoFitY = value;
		}
	}
	[Description("是否限制数据缓存")]
	[DefaultValue(false)]
	[Category("Customs")]
	public bool LimitCache
	{
		get
		{
			return limitCache;
		}
		set
		{
			limitCache = value;
		}
	}
	[Description("曲线数据的最大缓存大小")]
	[DefaultValue(int.MaxValue)]
	[Category("Customs")]
	public int CacheSize
	{
		get
		{
			return cacheSize;
		}
		set
		{
			cacheSize = value;
		}
	}
	[Description("是否使用输入数据作为横坐标")]
	[DefaultValue(false)]
	[Category("Customs")]
	public bool UseInputAsX
	{
		get
		{
			return useInputAsX;
		}
		set
		{
			useInputAsX = value;
		}
	}
	[Description("是否显示顶部Head区域")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ShowTopHead
	{
		get
		{
			return showTopHead;
		}
		// Each of the header, scroll bar, label and grid setters re-runs ArrangeItems(false)
		// because these areas change how the control's space is divided. The colour setters do
		// not, and they also call no repaint.
		set
		{
			showTopHead = value;
			ArrangeItems(false);
		}
	}
	[Description("是否显示左边Head区域")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ShowLeftHead
	{
		get
		{
			return showLeftHead;
		}
		set
		{
			showLeftHead = value;
			ArrangeItems(false);
		}
	}
	[Description("是否显示底部Head区域")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ShowBottomHead
	{
		get
		{
			return showBottomHead;
		}
		set
		{
			showBottomHead = value;
			ArrangeItems(false);
		}
	}
	[Description("是否显示横滚动条区域")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ShowScrollBar
	{
		get
		{
			return showScrollBar;
		}
		set
		{
			showScrollBar = value;
			ArrangeItems(false);
		}
	}
	[Description("是否显示纵坐标数字段")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ShowYLabels
	{
		get
		{
			return showYLabels;
		}
		set
		{
			showYLabels = value;
			ArrangeItems(false);
		}
	}
	[Description("是否显示横坐标数字段")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ShowXLabels
	{
		get
		{
			return showXLabels;
		}
		set
		{
			showXLabels = value;
			ArrangeItems(false);
		}
	}
	[Description("是否允许绘图区横向拖动")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool AllowDragX
	{
		get
		{
			return allowDragX;
		}
		set
		{
			allowDragX = value;
		}
	}
	[Description("是否允许绘图区纵向拖动")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool AllowDragY
	{
		get
		{
			return allowDragY;
		}
		set
		{
			allowDragY = value;
		}
	}
	[Description("是否允许绘图区横向缩放")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool AllowZoomX
	{
		get
		{
			return allowZoomX;
		}
		set
		{
			allowZoomX = value;
		}
	}
	[Description("是否允许绘图区纵向缩放")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool AllowZoomY
	{
		get
		{
			return allowZoomY;
		}
		set
		{
			allowZoomY = value;
		}
	}
	[Description("是否允许Ctrl+A适配屏幕")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool AllowCtrlAFit
	{
		get
		{
			return allowCtrlAFit;
		}
		set
		{
			allowCtrlAFit = value;
		}
	}
	[Description("滚动条滑块高亮颜色")]
	[DefaultValue(typeof(Color), "LightGray")]
	[Category("Customs")]
	public Color ThumbHighlightColor
	{
		get
		{
			return thumbHighlightColor;
		}
		set
		{
			thumbHighlightColor = value;
		}
	}
	[Description("滚动条滑块默认颜色")]
	[DefaultValue(typeof(Color), "Gray")]
	[Category("Customs")]
	public Color ThumbColor
	{
		get
		{
			return thumbColor;
		}
		set
		{
			thumbColor = value;
		}
	}
	[Description("滚动条背景颜色")]
	[DefaultValue(typeof(Color), "Transparent")]
	[Category("Customs")]
	public Color ScrollBackColor
	{
		get
		{
			return scrollBackColor;
		}
		set
		{
			scrollBackColor = value;
		}
	}
	[Description("绘图头部背景颜色")]
	[DefaultValue(typeof(Color), "Black")]
	[Category("Customs")]
	public Color HeadBackColor
	{
		get
		{
			return headBackColor;
		}
		set
		{
			headBackColor = value;
		}
	}
	[Description("行头颜色")]
	[DefaultValue(typeof(Color), "White")]
	[Category("Customs")]
	public Color RowHeaderColor
	{
		get
		{
			return rowHeaderColor;
		}
		set
		{
			rowHeaderColor = value;
		}
	}
	[Description("行头线条颜色")]
	[DefaultValue(typeof(Color), "163, 72, 165")]
	[Category("Customs")]
	public Color RowHeaderLineColor
	{
		get
		{
			return rowHeaderLineColor;
		}
		set
		{
			rowHeaderLineColor = value;
		}
	}
	[Description("行头分段线颜色")]
	[DefaultValue(typeof(Color), "115,191,250")]
	[Category("Customs")]
	public Color RowHeaderSegmentColor
	{
		get
		{
			return rowHeaderSegmentColor;
		}
		set
		{
			rowHeaderSegmentColor = value;
		}
	}
	[Description("标尺框背景色")]
	[DefaultValue(typeof(Color), "64, 64, 64")]
	[Category("Customs")]
	public Color RulerBoxBackColor
	{
		get
		{
			return rulerBoxBackColor;
		}
		set
		{
			rulerBoxBackColor = value;
		}
	}
	[Description("标尺框前景色")]
	[DefaultValue(typeof(Color), "White")]
	[Category("Customs")]
	public Color RulerBoxForeColor
	{
		get
		{
			return rulerBoxForeColor;
		}
		set
		{
			rulerBoxForeColor = value;
		}
	}
	[Description("标尺线颜色")]
	[DefaultValue(typeof(Color), "White")]
	[Category("Customs")]
	public Color RulerLineColor
	{
		get
		{
			return rulerLineColor;
		}
		set
		{
			rulerLineColor = value;
		}
	}
	[Description("截取框颜色")]
	[DefaultValue(typeof(Color), "80, 255, 255, 255")]
	[Category("Customs")]
	public Color SelectionBoxColor
	{
		get
		{
			return selectionBoxColor;
		}
		set
		{
			selectionBoxColor = value;
		}
	}
	[Description("是否在显示间距和取样")]
	[DefaultValue(false)]
	[Category("Customs")]
	public bool ShowSpacingAndSampling
	{
		get
		{
			return showSpacingAndSampling;
		}
		set
		{
			showSpacingAndSampling = value;
		}
	}
	[Description("绘图区背景颜色")]
	[DefaultValue(typeof(Color), "Black")]
	[Category("Customs")]
	public Color PlotBackColor
	{
		get
		{
			return plotBackColor;
		}
		set
		{
			plotBackColor = value;
		}
	}
	[Description("绘图区画线前景颜色")]
	[DefaultValue(typeof(Color), "White")]
	[Category("Customs")]
	public Color PlotForeColor
	{
		get
		{
			return plotForeColor;
		}
		set
		{
			plotForeColor = value;
		}
	}
	[Description("显示栅格")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ShowGrid
	{
		get
		{
			return showGrid;
		}
		set
		{
			showGrid = value;
			ArrangeItems(false);
		}
	}
	[Description("绘图区栅格颜色")]
	[DefaultValue(typeof(Color), "126, 126, 126")]
	[Category("Customs")]
	public Color GridColor
	{
		get
		{
			return gridColor;
		}
		set
		{
			gridColor = value;
		}
	}
	/// <summary>
	/// The getter always comes from GetFont, and the setter discards the value, so assigning Font
	/// to this control has no effect.
	/// </summary>
	public override Font Font
	{
		get
		{
			return GetFont();
		}
		set
		{
		}
	}
	/// <summary>
	/// Held in a field so the timer object keeps a reference for as long as the control exists.
	/// </summary>
	private System.Threading.Timer redrawTimer;
	private AxisTooMuchHandler axisTooMuchHandler;
	/// <summary>
	/// Written only by RefreshFrame, under the lock on this control.
	/// </summary>
	private ulong lastFrame;
	/// <summary>
	/// Public and replaceable: the YAxisCount setter may swap in a new list, so readers should not
	/// cache the reference. Its Count is the axis count.
	/// </summary>
	public List<ScaleSettings> Columns;
	private bool isOpen;
	private bool realtimeX;
	private bool scrollToEnd;
	private bool showMouseValues;
	/// <summary>
	/// RangeStart, RangeEnd, HasCutRange and IsSelecting together make up the cut-range state that
	/// AllowCurveCut resets when it is set to false.
	/// </summary>
	protected int RangeStart;
	protected int RangeEnd;
	protected bool HasCutRange;
	protected bool IsSelecting;
	private bool allowCurveCut;
	private bool autoFitX;
	private bool autoFitY;
	private bool limitCache;
	private int cacheSize;
	private bool useInputAsX;
	private bool showTopHead;
	private bool showLeftHead;
	private bool showBottomHead;
	private bool showScrollBar;
	private bool showYLabels;
	private bool showXLabels;
	private bool allowDragX;
	private bool allowDragY;
	private bool allowZoomX;
	private bool allowZoomY;
	private bool allowCtrlAFit;
	private Color thumbHighlightColor;
	private Color thumbColor;
	private Color scrollBackColor;
	private Color headBackColor;
	private Color rowHeaderColor;
	private Color rowHeaderLineColor;
	private Color rowHeaderSegmentColor;
	private Color rulerBoxBackColor;
	private Color rulerBoxForeColor;
	private Color rulerLineColor;
	private Color selectionBoxColor;
	private bool showSpacingAndSampling;
	private Color plotBackColor;
	private Color plotForeColor;
	private bool showGrid;
	private Color gridColor;
	protected int plotWidth;
	protected int plotHeight;
	protected int HeaderTop;
	protected int HeaderLeft;
	protected int BottomPadding;
	protected int StripHeight;
	private int tickSpacing;
	private int cellWidth;
	private int stepCount;
	protected int firstVisibleIndex;
	protected int lastVisibleIndex;
	protected int firstCellOffset;
	protected int lastCellRoom;
	protected int DigitCount;
	protected int DragOffset;
	protected bool IsPressed;
	protected bool IsHot;
	protected bool IsInScrollStrip;
	protected bool IsOnThumb;
	protected bool IsPartialSelect;
	protected bool IsPressedRight;
	protected int ActiveIndex;
	protected bool IsOverPlot;
	protected Point DragStart;
	protected Point MouseLocation;
	private long elapsedTicks;
	/// <summary>
	/// Set in OnResize to the control width minus HeaderLeft, under the lock on this control.
	/// </summary>
	private int viewportWidth;
	private int visibleDataWidth;
	private long dataWidth;
	private long scrollOffset;
	private long pointCount;
	private long rawCount;
	/// <summary>
	/// Besides holding the series, this list is the object the YAxisCount setter locks.
	/// </summary>
	public List<DataSeries> Series;
	public List<string> Labels;
	private Rectangle gripRect;
	private int seriesRowCount;
	private int mouseX;
	private int cursorIndex;
	private int cursorLineX;
	private List<LabelItem> Annotations;
	private int maxRowBytes;
	private int boxWidth;
	private int boxHeight;
	private const int DefaultPadding = 20;
	private const int ScrollBarThickness = 15;
	private const int DefaultTickCount = 6;
	private const int MinTickCount = 5;
	private byte[] renderBuffer;
	/// <summary>
	/// Assigned from CreateObject in the constructor.
	/// </summary>
	private object syncRoot;
	private bool isInitialized;
	private ChartRenderer seriesAddedHandler;
	private HitTester seriesRemovedHandler;
	private LayoutChangedHandler refreshedHandler;
	private ulong frameStamp;
	private DragTracker rangeChangedHandler;
	/// <summary>
	/// Created in the constructor as a System.ComponentModel.Container.
	/// </summary>
	private IContainer components;
}
