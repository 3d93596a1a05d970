/*
 * Shows live multi-curve data in a Windows Forms chart hosted inside this WPF control, with a list
 * of curves for editing visibility, colour, style and axis, plus file export and timed real-time
 * logging. Callers push samples through RefreshCurve (one value per curve) or RefreshCurveFifo (a
 * batch per curve). Both append to PendingData and TimeLabels under the TimerDataIn lock, and
 * TimerDataInHandle hands the buffers to the chart every 50 ms or sooner. When real-time saving is
 * on, the same calls append text rows to LogBuffer under lockerLogSave, and timerLogSave writes
 * that buffer to file every five seconds. Curve edits are written back to the caller's
 * LineProperty objects through each member's Ctx.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using NCalc;

namespace publicType
{
    /// <summary>
    /// UserControl_Curve.xaml 的交互逻辑
    /// </summary>
    public partial class UserControl_Curve : UserControl
    {
       
        /// <summary>
        /// Set from the constructor's packet argument with an as-cast, so it is null for any other
        /// type. Only its PacketName is read, to name the real-time log file; "debug" is used when
        /// it is null.
        /// </summary>
        public PacketRecvL1 Packet;
        /// <summary>
        /// TimerDataIn ticks every 50 ms, and its object is also the lock guarding PendingData,
        /// TimeLabels and lastValues. timerLogSave starts stopped and runs as a re-armed
        /// five-second one-shot only while real-time saving is on.
        /// </summary>
        public System.Threading.Timer TimerDataIn, timerLogSave;
        /// <summary>
        /// Set when a flush has stored new last values. The list's Value fields are updated, and
        /// this flag cleared, only on a real timer tick (null state).
        /// </summary>
        private bool needRefresh = false;//标志位，是否需要刷新波形图显示
        //C# windows波形图显示控件，表示多条折线图，x轴为时间（ms）
        ChartControl waveBox = new ChartControl();
        private ObservableCollection<ListviewMember> memberData = new ObservableCollection<ListviewMember>();
        /// <summary>
        /// Default palette: curve i without a custom colour gets CurveColors[i % 5], so the sixth
        /// curve reuses the first colour.
        /// </summary>
        private Color[] CurveColors =
        {
            Color.FromArgb(255, 241, 130, 76),
            Color.FromArgb(255, 75, 176, 126),
            Color.FromArgb(255, 68, 131, 131),
            Color.FromArgb(255, 183, 62, 62),
            Color.FromArgb(255, 45, 103, 139),
        };
        /// <summary>
        /// Only offered in the colour picker's preset list, appended after CurveColors.
        /// </summary>
        private Color[] CurveColorsOld =
        {
            Color.FromArgb(255, 255, 0, 0),
            Color.FromArgb(255, 0, 255, 128),
            Color.FromArgb(255, 128, 255, 255),
            Color.FromArgb(255, 255, 128, 0),
        };

        /// <summary>
        /// Choices for the chart cache limit. Cbb_Limit_SelectionChanged passes BufferCnt as the
        /// cache size and turns the limit off for the entry with 0.
        /// </summary>
        private DataBufferDef[] BufferArray =//数据缓存单位设定
        {
            new DataBufferDef { BufferCnt = 1000, BufferName = "0.1K" },
            new DataBufferDef { BufferCnt = 10000, BufferName = "1K" },
            new DataBufferDef { BufferCnt = 100000, BufferName = "10K" },
            new DataBufferDef { BufferCnt = 1000000, BufferName = "100K" },
            new DataBufferDef { BufferCnt = 10000000, BufferName = "1000K" },
            new DataBufferDef { BufferCnt = 0, BufferName = "自适应" },
        };
        /// <summary>
        /// When true, checking a curve's box hides every other curve. OneShowCurve toggles it and
        /// ShowAllCurve clears it.
        /// </summary>
        private bool _OneShowCurve = false;//私有变量，用于表示单选曲线状态
        /// <summary>
        /// Measures the time between successive RefreshCurve or RefreshCurveFifo calls; each call
        /// stops, reads, resets and restarts it.
        /// </summary>
        public Stopwatch swRefresh=new Stopwatch();
        /// <summary>
        /// Last value of each curve from the most recent flush, later copied into the list's Value
        /// fields; rebuilt when the curve count changes.
        /// </summary>
        private double[] lastValues = new double[0];
        /// <summary>
        /// Cleared by the stop button. While false, buffered data is still discarded on each tick
        /// rather than drawn.
        /// </summary>
        private bool CurveOnOff = true;//曲线重绘开关
        /// <summary>
        /// Filled by the Refresh methods and emptied on each flush; only touched under the
        /// TimerDataIn lock.
        /// </summary>
        private List<List<double>> PendingData = new List<List<double>>();//待绘制的数据缓存
        /// <summary>
        /// One label per buffered sample, so it stays as long as each inner list of PendingData.
        /// </summary>
        private List<string> TimeLabels = new List<string>();//待绘制数据的时间标签
        /// <summary>
        /// Cleared together with the chart in MenuItem_Click_Clear.
        /// </summary>
        private List<NCalc.Expression> ExpList = new List<NCalc.Expression>();
        /// <summary>
        /// Text rows waiting to be written by timerLogSaveCallback; read and written only under
        /// lockerLogSave.
        /// </summary>
        private string LogBuffer = "";//实时保存的日志缓存
        /// <summary>
        /// Open only while real-time saving is on, and set to null after saving is turned off.
        /// </summary>
        private System.IO.StreamWriter SWSaveLog;

        /// <summary>
        /// Builds one list member, one pending buffer and one chart series per name, in the same
        /// order. namelist and linelist are matched by index, so linelist needs at least as many
        /// entries as namelist. The LineProperty objects are kept as Ctx and edited in place later.
        /// </summary>
        public UserControl_Curve(object packet,List<string> namelist, List<LineProperty> linelist)
        {
            // Collects the distinct axis numbers used by linelist so they can be renumbered to
            // 0..n-1.
            List<int> sortedList = new List<int>();

            InitializeComponent();
            CS_Curve.PreSetColor = new ObservableCollection<Color>(CurveColors.Concat(CurveColorsOld));
            for (int i = 0; i < linelist.Count; i++)
            {
                // 检查当前元素是否存在于已排序列表中
                if (!sortedList.Contains(linelist[i].Axis))
                {
                    // 将当前元素加入列表
                    sortedList.Add(linelist[i].Axis);
                }
            }
            // For example, axes {5, 2, 5, 9} give sortedList [2, 5, 9], so the curves get axes 1,
            // 0, 1, 2 and the chart gets 3 Y axes.
            sortedList.Sort();
            for (int i = 0; i < linelist.Count; i++)
            {
                int index=sortedList.IndexOf(linelist[i].Axis);
                if (index>=0)
                    linelist[i].Axis = index;
            }
            waveBox.YAxisCount = sortedList.Count;
            // Style numbers are clamped to 0..2 before being cast to ChartStyle; for example, 5
            // becomes 2 and -1 becomes 0.
            for (int i = 0; i < namelist.Count; i++)
            {
                if (linelist[i].Type >= 3)//绘图类型检查
                    linelist[i].Type = 2;
                if (linelist[i].Type < 0)
                    linelist[i].Type = 0;
            }
            for (int i = 0; i < namelist.Count; i++)
            {
                // A curve flagged Defualt takes the palette colour for its position; otherwise its
                // own stored Color is used. Every curve starts visible.
                memberData.Add(
                    new ListviewMember
                    {
                        Name = namelist[i],
                        Show = true,
                        Type = linelist[i].Type,
                        color = linelist[i].Defualt ? CurveColors[i % CurveColors.Length] : linelist[i].Color,
                        AxisIndex = linelist[i].Axis,
                        Ctx = linelist[i]
                    });
                // memberData[i], PendingData[i] and waveBox.Series[i] describe the same curve. Every
                // handler below relies on this shared index.
                PendingData.Add(new List<double>());
                // The WPF colour is converted to System.Drawing because the chart is a Windows
                // Forms control.
                waveBox.AddSeries(namelist[i], DrawingColorConvert(memberData[i].color), (ChartStyle)memberData[i].Type, memberData[i].Show, memberData[i].AxisIndex);
            }
            // X values come from the input, and the view follows the newest data with autofit on Y
            // only. Dragging and zooming are enabled, and the cache is unlimited until a limit is
            // chosen.
            waveBox.UseInputAsX = true;

            waveBox.AllowDragY = true;
            waveBox.AutoFitX = false;
            waveBox.AutoFitY = true;
            waveBox.IsOpen = true;
            waveBox.RealtimeX = true;
            waveBox.ScrollToEnd = true;
            waveBox.ShowMouseValues = true;
            waveBox.AllowCurveCut = true;
            // Dark colour scheme for the plot and its headers.
            waveBox.HeadBackColor = System.Drawing.Color.FromArgb(255, 10, 10, 10);
            waveBox.RowHeaderLineColor = System.Drawing.Color.FromArgb(255, 100, 130, 150);
            waveBox.PlotBackColor = System.Drawing.Color.FromArgb(255, 10, 10, 10);
            waveBox.BackColor = System.Drawing.Color.FromArgb(255, 10, 10, 10);
            waveBox.ShowTopHead = false;
            waveBox.AllowDragX = true;
            waveBox.AllowZoomX = true;
            waveBox.AllowZoomY = true;
            waveBox.AllowCtrlAFit = true;
            waveBox.LimitCache = false;

            Packet = packet as PacketRecvL1;

            ListView_Curve.DataContext = memberData;
            Cbb_Limit.DataContext = BufferArray;
            Cbb_Limit.SelectedValue = 0;
            //定时器，每50ms刷新一次，用于刷新数据
            TimerDataIn = new System.Threading.Timer(TimerDataInHandle, null, 0, 50);
            // Created with a due time and then stopped at once; Tbtn_RTSave_Click arms it when
            // real-time saving begins.
            timerLogSave = new System.Threading.Timer(timerLogSaveCallback, null, 0, 100);
            timerLogSave.Change(Timeout.Infinite, 0);
            //挂载多条折线图
            waveBox.AxisTooMuch += new ChartControl.AxisTooMuchHandler(WaveBox1_ErrorEvent);
            // The chart goes into the WindowsFormsHost named wave1.
            wave1.Child = waveBox;
            // The toggle buttons start in step with the chart's initial autofit settings.
            Tbtn_AdaptX.IsChecked = waveBox.AutoFitX;//自动调整X轴
            Tbtn_AdaptY.IsChecked = waveBox.AutoFitY;
            // A selected X range is reported here and opens a copy of that range in a new window.
            waveBox.RangeChanged += new ChartControl.DragTracker(WaveBox1_DataTruncatedEvent);

        }
        /// <summary>
        /// Flushes buffered samples to the chart under the TimerDataIn lock. The timer calls it
        /// every 50 ms with null state, and the Refresh methods call it directly with a non-null
        /// state. Only the timer path copies lastValues into the list's Value fields, so displayed
        /// values update at most every 50 ms. The buffers are emptied on every call, whether drawn
        /// or not.
        /// </summary>
        private void TimerDataInHandle(object state)
        {
            lock (TimerDataIn)
            {
                // Checking PendingData[0] stands for all curves, since the Refresh methods add
                // samples to every curve together.
                if (PendingData.Count != 0 && PendingData[0].Count != 0 && CurveOnOff == true)//缓存不为空且曲线重绘处于开启状态
                {
                    //渲染函数，刷新数据
                    waveBox.AppendData(PendingData, TimeLabels);
                    // Resized when the curve count changes, for example after Clear.
                    if (lastValues.Length != PendingData.Count)
                    {
                        lastValues = new double[PendingData.Count];
                    }

                    for (int i = 0; i < lastValues.Length; i++)
                    {
                        // Only the newest sample of each curve is kept; with 3 buffered samples
                        // per curve, index 2 is taken.
                        lastValues[i] = PendingData[i][PendingData[i].Count - 1];
                    }
                    needRefresh = true;
                }

                // The length check skips the copy if curves were added or removed since lastValues
                // was sized.
                if (state == null && lastValues.Length == memberData.Count && needRefresh)
                {
                    for (int i = 0; i < memberData.Count; i++)
                    {
                        memberData[i].Value = lastValues[i];
                    }
                    needRefresh = false;
                }

                //清空已交给波形图的缓存
                for (int i = 0; i < PendingData.Count; i++)
                {
                    PendingData[i].Clear();
                }
                TimeLabels.Clear();
            }
        }
        /// <summary>
        /// 判断一个变量是否为数值型（i.e.  int,long,double,float,byte,sbyte,uint...）
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsNumber(object value)
        {
            // Only boxed numeric primitive types and decimal count. char, bool and strings holding
            // digits return false.
            return value is sbyte
                    || value is byte
                    || value is short
                    || value is ushort
                    || value is int
                    || value is uint
                    || value is long
                    || value is ulong
                    || value is float
                    || value is double
                    || value is decimal;
        }

        /// <summary>
        /// Copies the four channels one to one.
        /// </summary>
        private Color WpfColorConvert(System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        /// <summary>
        /// Used whenever a list colour is passed to the Windows Forms chart.
        /// </summary>
        private System.Drawing.Color DrawingColorConvert(Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// 截取选中区间的曲线，并在新窗口中显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="index1"></param>
        /// <param name="index2"></param>
        private void WaveBox1_DataTruncatedEvent(ChartControl sender, int index1, int index2)
        {
            // Builds a separate window holding a new chart with the sender's settings and series,
            // filled with samples index1 through index2 inclusive; for example, 10 and 19 give 10
            // samples with their labels. The sender may itself be such a copy.
            Window window = new Window();
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Owned by the window of this control so it opens centred on it; on close, focus
            // returns to that window.
            window.Owner = Window.GetWindow(this);
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.Title = "数据保存";
            window.ResizeMode = System.Windows.ResizeMode.CanMinimize;//隐藏最大化
            WindowsFormsHost host = new WindowsFormsHost();
            // The copy takes the current size of the main chart host.
            host.Width = wave1.ActualWidth;
            host.Height = wave1.ActualHeight;
            host.Margin = new Thickness(1, 0, 1, 1);
            window.Content = host;
            window.Closed+= (object sender1, EventArgs e) =>
            {
                Window.GetWindow(this).Activate();
            };

            ChartControl TruncatedBox = new ChartControl();
            // Copies every display and interaction setting from the sender so the new chart looks
            // and behaves the same.
            TruncatedBox.AutoFitX = sender.AutoFitX;
            TruncatedBox.AutoFitY = sender.AutoFitY;
            TruncatedBox.LimitCache = sender.LimitCache;
            TruncatedBox.CacheSize = sender.CacheSize;
            TruncatedBox.UseInputAsX = sender.UseInputAsX;
            TruncatedBox.YAxisCount = sender.YAxisCount;
            TruncatedBox.IsOpen = true;
            TruncatedBox.RealtimeX = sender.RealtimeX;
            TruncatedBox.ScrollToEnd = sender.ScrollToEnd;
            TruncatedBox.ShowMouseValues = sender.ShowMouseValues;
            TruncatedBox.AllowCurveCut = sender.AllowCurveCut;
            TruncatedBox.ScrollBackColor = sender.ScrollBackColor;
            TruncatedBox.BackColor = sender.BackColor;
            TruncatedBox.HeadBackColor = sender.HeadBackColor;
            TruncatedBox.RowHeaderColor = sender.RowHeaderColor;
            TruncatedBox.RowHeaderLineColor = sender.RowHeaderLineColor;
            TruncatedBox.RowHeaderSegmentColor = sender.RowHeaderSegmentColor;
            TruncatedBox.PlotBackColor = sender.PlotBackColor;
            TruncatedBox.PlotForeColor = sender.PlotForeColor;
            TruncatedBox.ShowGrid = sender.ShowGrid;
            TruncatedBox.GridColor = sender.GridColor;
            TruncatedBox.ShowYLabels = sender.ShowYLabels;
            TruncatedBox.ShowXLabels = sender.ShowXLabels;
            TruncatedBox.AllowDragX = sender.AllowDragX;
            TruncatedBox.AllowDragY = sender.AllowDragY;
            TruncatedBox.AllowZoomX = sender.AllowZoomX;
            TruncatedBox.AllowZoomY = sender.AllowZoomY;
            TruncatedBox.AllowCtrlAFit = sender.AllowCtrlAFit;
            TruncatedBox.ThumbHighlightColor = sender.ThumbHighlightColor;
            TruncatedBox.ThumbColor = sender.ThumbColor;
            TruncatedBox.ShowTopHead = sender.ShowTopHead;
            TruncatedBox.ShowLeftHead = sender.ShowLeftHead;
            TruncatedBox.ShowBottomHead = sender.ShowBottomHead;
            TruncatedBox.ShowScrollBar = sender.ShowScrollBar;

            // The copy reuses these handlers, so a range cut from it opens another window in turn.
            TruncatedBox.AxisTooMuch += new ChartControl.AxisTooMuchHandler(WaveBox1_ErrorEvent);
            TruncatedBox.RangeChanged += new ChartControl.DragTracker(WaveBox1_DataTruncatedEvent);

            host.Child = TruncatedBox;



            foreach (var Member in sender.Series)//将截取的线条复制到新开窗口
            {
                // AxisIndex is passed as the axis argument, which keeps the split layout in the
                // copy.
                TruncatedBox.AddSeries(Member.Title, Member.Tint, Member.Style, Member.IsVisible, Member.AxisIndex);
            }

            List<List<double>> TruncatedBuffer = new List<List<double>>();


            for(int i = 0; i < sender.Series.Count; i++)
            {
                // GetRange takes index2 - index1 + 1 items starting at index1; both indices must
                // lie within RawValues.
                TruncatedBuffer.Add( sender.Series[i].RawValues.GetRange(index1,index2 - index1 + 1));
            }
            List<string> TruncatedNameBuffer = new List<string>();

 
            // Labels are cut over the same range so each value keeps its time label.
            TruncatedNameBuffer = sender.Labels.GetRange(index1, index2 - index1 + 1);

            // With no series there is nothing to show, and the window is never opened.
            if (TruncatedBuffer.Count == 0)
                return;
            // An empty range shows a message on the UI thread instead of opening the window.
            if (TruncatedBuffer[0].Count == 0)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    
                       Lengths.ShowMessage("信息", "当前曲线无数据！", Window.GetWindow(this));
                }));


               
                return;
            }

            // The window is shown only after the data check has passed, and before the data is
            // appended.
            window.Show();
            TruncatedBox.AppendData(TruncatedBuffer, TruncatedNameBuffer);

            // Confirmation shown on the UI thread once the copy is filled.
            Dispatcher.Invoke(new Action(() =>
            {
                
                   Lengths.ShowMessage("信息", "停止接收数据并截取解析完成！", Window.GetWindow(this));
            }));


      

        }
        /// <summary>
        /// Only AxisTooMuch is handled; the warning is shown on the UI thread.
        /// </summary>
        private void WaveBox1_ErrorEvent(object sender, ChartControl.AxisError e)
        {
            if (e == ChartControl.AxisError.AxisTooMuch)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                   
                        Lengths.ShowMessage("警告", "图例过多，请减少图例数量！", Window.GetWindow(this));
                }));


                // Both the list row and the caller's LineProperty drop back to axis 0, so the next
                // build of this control starts with a single axis. The chart's own series axes are
                // not changed here.
                foreach (ListviewMember item in memberData)
                {
                    item.AxisIndex = 0;
                    item.Ctx.Axis = 0;
                }
            }
  

        }

        private void CheckBoxClick_Show(object sender, RoutedEventArgs e)
        {
            // The checkbox's DataContext is its list row, and the row's position in memberData is
            // the chart series index.
            CheckBox checkBox = sender as CheckBox;
            ListviewMember Member = checkBox.DataContext as ListviewMember;
            // In single-show mode, checking one curve hides every other curve in both the chart
            // and the list.
            if (_OneShowCurve && checkBox.IsChecked == true)//单选模式下隐藏其他曲线
            {
                for (int i = 0; i < memberData.Count; i++)
                {
                    if (i != memberData.IndexOf(Member))
                    {
                        waveBox.SetSeriesVisible(i, false);
                        memberData[i].Show = false;
                    }
                }
            }
            // The clicked curve's chart visibility follows the checkbox state.
            waveBox.SetSeriesVisible(memberData.IndexOf(Member), checkBox.IsChecked == true);
            AdaptYRefresh();

        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens the colour and style popup for the row whose button was clicked.
            Button button = sender as Button;
            ListviewMember Member = (ListviewMember)button.DataContext;

            Popup_ColorSet.IsOpen = true;
            CB_LineStyle.DataContext = Member;

            // Removing the handler before adding it keeps a single subscription however many times
            // the popup is opened.
            CB_LineStyle.SelectionChanged -= CB_LineStyle_SelectionChanged;
            CB_LineStyle.SelectionChanged += CB_LineStyle_SelectionChanged;
           
            // The picker's Source is the row, and it comes back as the source argument of
            // ColorChanged.
            CS_Curve.Source = Member;
            CS_Curve.ColorChanged -=CS_Curve_ColorChangedEvent;
            CS_Curve.ColorChanged += CS_Curve_ColorChangedEvent;
            Popup_ColorSet.PlacementTarget = button;

            CS_Curve.OriginalColor = Member.color;
        }

        /// <summary>
        /// Pushes the row's Type to the chart as a ChartStyle and saves it in the row's
        /// LineProperty.
        /// </summary>
        private void CB_LineStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListviewMember Member = (sender as ComboBox).DataContext as ListviewMember;
            // With no bound row there is nothing to update.
            if(Member == null)
                return;
            waveBox.SetSeriesStyle(memberData.IndexOf(Member), (ChartStyle)Member.Type);
            Member.Ctx.Type = Member.Type;
        }

        /// <summary>
        /// Applies a colour from the picker to the row, the chart series and the LineProperty.
        /// Clearing Defualt makes the constructor use this stored colour instead of the palette
        /// next time.
        /// </summary>
        private  void CS_Curve_ColorChangedEvent(object source, Color color)
        {
            ListviewMember Member= source as ListviewMember;
            if (Member != null)
            {
                Member.color = color;
                waveBox.SetSeriesColor(memberData.IndexOf(Member), DrawingColorConvert(color));
                Member.Ctx.Color = color;
                Member.Ctx.Defualt = false;
            }
        }

        /// <summary>
        /// Refits Y to the visible curves, but only while Y autofit is on; called after each
        /// visibility change.
        /// </summary>
        private void AdaptYRefresh()//根据选中曲线刷新Y轴
        {//y轴自适应
            if (waveBox.AutoFitY == true)
            {
                waveBox.ResetRanges();
                waveBox.FitY();
            }
        }


        /// <summary>
        /// Visibility is set in both the chart and the row so that the checkbox and the chart
        /// agree.
        /// </summary>
        private void ShowSelectCurve(object sender, RoutedEventArgs e)//显示选中的曲线
        {
            foreach (ListviewMember item in ListView_Curve.SelectedItems)
            {
                waveBox.SetSeriesVisible(memberData.IndexOf(item), true);
                item.Show = true;
            }
            AdaptYRefresh();
        }
        /// <summary>
        /// Works like ShowSelectCurve but hides the selected curves.
        /// </summary>
        private void HideSelectCurve(object sender, RoutedEventArgs e)//对选中曲线隐藏
        {
            foreach (ListviewMember item in ListView_Curve.SelectedItems)
            {
                waveBox.SetSeriesVisible(memberData.IndexOf(item), false);
                item.Show = false;
            }
            AdaptYRefresh();
        }
        /// <summary>
        /// Also leaves single-show mode, so later checks no longer hide other curves.
        /// </summary>
        private void ShowAllCurve(object sender, RoutedEventArgs e)//显示所有曲线
        {
            _OneShowCurve = false; // 关闭单线模式
            Menu_OneShow.IsChecked = false; // 取消单选菜单按钮
            for (int i = 0; i < waveBox.Series.Count; i++)
            {
                waveBox.SetSeriesVisible(i,true);
                memberData[i].Show = true;
            }
            AdaptYRefresh();
        }
        /// <summary>
        /// Also used by OneShowCurve, which refits Y afterwards.
        /// </summary>
        private void HideAllCurve(object sender, RoutedEventArgs e)//隐藏所有曲线
        {
            for (int i = 0; i < waveBox.Series.Count; i++)
            {
                waveBox.SetSeriesVisible(i, false);
                memberData[i].Show = false;
            }
        }

        /// <summary>
        /// The menu item's checked state decides the mode. Turning it on hides all curves; turning
        /// it off shows them all.
        /// </summary>
        private void OneShowCurve(object sender, RoutedEventArgs e)//单选显示曲线
        {
            MenuItem menu= sender as MenuItem;
            _OneShowCurve = menu.IsChecked;

            if (_OneShowCurve == true)
            {
                HideAllCurve(null,null);
                // Single-show mode starts with only the first curve visible, when there is one
                // (Clear leaves none).
                waveBox.SetSeriesVisible(0, true);
                if (memberData.Count != 0)
                    memberData[0].Show = true;
            }
            else
            {
                for (int i = 0; i < waveBox.Series.Count; i++)
                {
                    waveBox.SetSeriesVisible(i, true);
                    memberData[i].Show = true;
                }
            }
            AdaptYRefresh();
        }

        /// <summary>
        /// Moves the selected curves onto one new last axis and compacts the axes of the rest in
        /// order. For example, unselected curves on axes 0 and 2 and a selected one on axis 1 give
        /// sortedList [0, 2]. The unselected curves become 0 and 1, the selected one goes to 2, and
        /// the chart gets 3 axes.
        /// </summary>
        private void SplitSelectCurve(object sender, RoutedEventArgs e)//分割选中曲线
        {
            List<int> sortedList = new List<int>();
            for (int i = 0; i < memberData.Count; i++)
            {
                if (ListView_Curve.SelectedItems.Contains(memberData[i]))//选中的曲线不计入
                    continue;
                // 检查当前元素是否存在于已排序列表中
                if (!sortedList.Contains(memberData[i].AxisIndex))
                {
                    // 将当前元素加入列表
                    sortedList.Add(memberData[i].AxisIndex);
                }
            }
            sortedList.Sort();

            for (int i = 0; i < memberData.Count;i++)
            {
                // Selected curves may get -1 here because their axis was skipped; the next loop
                // overwrites it.
                memberData[i].AxisIndex = sortedList.IndexOf(memberData[i].AxisIndex);
            }
            foreach (ListviewMember item in ListView_Curve.Items)
            {
                if (ListView_Curve.SelectedItems.Contains(item))
                {
                    // With every curve selected, sortedList is empty, so they all go to axis 0 and
                    // the chart keeps a single axis.
                    item.AxisIndex = sortedList.Count;
                }
            }


            waveBox.YAxisCount = sortedList.Count+1;
            for (int i = 0; i < waveBox.Series.Count; i++)
            {
                // Series AxisIndex carries the axis index in this control.
                waveBox.Series[i].AxisIndex = memberData[i].AxisIndex;
            }
            waveBox.ResetRanges();
            waveBox.FitY();

            for (int i = 0; i < memberData.Count; i++)
            {
                // Saved to the caller's LineProperty so that the layout is kept.
                memberData[i].Ctx.Axis = memberData[i].AxisIndex;
            }
            return;
        }
        /// <summary>
        /// Each series gets its own axis, index i. The early return for no series avoids setting
        /// the axis count to 0.
        /// </summary>
        private void SplitAllCurve(object sender, RoutedEventArgs e)//分割所有曲线
        {
            if (waveBox.Series.Count == 0)//如果当前没有曲线
                return;

            waveBox.YAxisCount = waveBox.Series.Count;

            for (int i = 0; i < waveBox.Series.Count; i++)
            {
                waveBox.Series[i].AxisIndex = i;
                memberData[i].AxisIndex = i;
                memberData[i].Ctx.Axis = i;
            }
            waveBox.ResetRanges();
            waveBox.FitY();
        }
        /// <summary>
        /// All series share axis 0, and the chart keeps a single axis.
        /// </summary>
        private void MergeAllCurve(object sender, RoutedEventArgs e)//合并所有曲线到一个图层
        {
            for (int i = 0; i < waveBox.Series.Count; i++)
            {
                waveBox.Series[i].AxisIndex = 0;
                memberData[i].AxisIndex = 0;
                memberData[i].Ctx.Axis = 0;
            }
            waveBox.YAxisCount = 1;
            waveBox.ResetRanges();
            waveBox.FitY();
        }
        /// <summary>
        /// Drops all curves, buffers and list rows, and resets the chart to one axis. The list is
        /// cleared on the UI thread through Dispatcher.Invoke.
        /// </summary>
        private void MenuItem_Click_Clear(object sender, RoutedEventArgs e)//清除当前波形
        {
            // Under the lock of TimerDataInHandle, which indexes these lists on the timer thread.
            lock (TimerDataIn)
            {
                PendingData.Clear();
                waveBox.ResetSamplingAndRanges();

                waveBox.YAxisCount = 1;
                waveBox.IsOpen = false;
                waveBox.IsOpen = true;
                waveBox.Reset();

                TimeLabels.Clear();
                ExpList.Clear();
                Dispatcher.Invoke(new Action(() =>
                {
                   
                        memberData.Clear();
                }));
            }

        }

        /// <summary>
        /// Adds one value per curve to the buffers, labelled with the current time. When real-time
        /// saving is on, it also appends a matching tab-separated row to LogBuffer. A sample whose
        /// count differs from the number of series is dropped silently.
        /// </summary>
        public void RefreshCurve(List<double> samples)//绘制给定List的折现乙图
        {
            int length = samples.Count;
            if (length != waveBox.Series.Count)
            {
                return;
            }

            bool lockTaken = false;
            try
            {
                // Takes the same lock as TimerDataInHandle. Exit runs only if the lock was
                // actually taken.
                Monitor.Enter(TimerDataIn, ref lockTaken);
                for (int i = 0; i < length; i++)
                {
                    PendingData[i].Add(samples[i]);
                }
                DateTime now = DateTime.Now;
                String timeString = now.ToString("HH:mm:ss.fff");
                TimeLabels.Add(timeString);
                if (RTSaveEnable)
                {                    

                    // 创建一行的开头
                    lock (lockerLogSave)
                    {
                        // Row format is the time followed by each value, tab separated, for
                        // example 12:00:00.123, 1.5 and 2 on one CRLF-terminated row.
                        LogBuffer = LogBuffer + timeString + "\t";
                        for (int i = 0; i < length; i++)
                        {
                            LogBuffer = LogBuffer + samples[i].ToString() + "\t";

                        }
                        // Drops the trailing tab.
                        LogBuffer = LogBuffer.Remove(LogBuffer.Length - 1);
                        LogBuffer = LogBuffer + "\r\n";
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(TimerDataIn);
            }

            // ElapsedMilliseconds counts whole milliseconds, so the check below needs at least 1
            // ms between calls. The very first call finds the stopwatch never started and reads 0.
            swRefresh.Stop();
            double elapsedMs = swRefresh.ElapsedMilliseconds;
            swRefresh.Reset();

            swRefresh.Start();
		
		
            if (elapsedMs >= 1.0)
            {
                // Flushes at once when calls are at least 1 ms apart; rapid calls leave their data
                // for the 50 ms timer. The non-null state keeps the list values from updating
                // here.
                TimerDataInHandle(TimerDataIn);
            }
        }


   
        /// <summary>
        /// Returns the compiled NCalc expression only if it parses and evaluates to a numeric
        /// value; otherwise returns null.
        /// </summary>
        private NCalc.Expression ExpCalcCheck(string expression)//计算公式检查与返回，直接返回合法表达式
        {
            NCalc.Expression Exp;

            // Text that is empty or only whitespace is rejected first.
            if (Regex.Replace(expression, @"(?i)\s+", "") == "")
                return null;
            //非空
            if (expression != "")
            {
                try
                {
                    // Function and parameter names are matched without regard to case.
                    Exp = new NCalc.Expression(expression, EvaluateOptions.IgnoreCase);
                    if (!Exp.HasErrors())
                    {

                        Exp.Parameters[""] = 1;//单独加入一个参数，用于验证是否是临时变量
                        // Evaluate throws for parameters with no value, which the catch turns into
                        // null. A non-numeric result such as a bool also gives null.
                        if (IsNumber(Exp.Evaluate()))
                        {
                            return Exp;
                        }

                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Batch form of RefreshCurve, where batch[i] holds the new samples for curve i. batch[0]
        /// sets the sample count, so every inner list must be at least that long.
        /// </summary>
        public void RefreshCurveFifo(List<List<double>> batch)//多条绘制给定List的折现乙图
        {
            int curveCount = batch.Count;
            // Empty batches, or a curve count that differs from the chart's series, are ignored.
            if (curveCount == 0)
            {
                return;
            }
            if (curveCount != waveBox.Series.Count)
            {
                return;
            }
            int sampleCount = batch[0].Count;
            if (sampleCount == 0)
            {
                return;
            }

            lock (TimerDataIn)
            {
                DateTime now = DateTime.Now;
                for (int i = 0; i < curveCount; i++)
                {
                    PendingData[i].AddRange(batch[i]);
                }
                // All samples of one batch share one timestamp, with one label added per sample.
                String timeString = now.ToString("HH:mm:ss.fff");
                for (int i = 0; i < sampleCount; i++)
                {
                    TimeLabels.Add(timeString);
                }
                if (RTSaveEnable)
                {
                    lock (lockerLogSave)
                    {
                        // Writes one log row per sample index; for example, 3 curves with 4
                        // samples each give 4 rows of 3 values.
                        for (int i = 0; i < sampleCount; i++)
                        {
                            LogBuffer = LogBuffer + timeString + "\t";
                            for (int j = 0; j < curveCount; j++)
                            {
                                LogBuffer = LogBuffer + batch[j][i].ToString() + "\t";
                            }
                            LogBuffer = LogBuffer.Remove(LogBuffer.Length - 1);
                            LogBuffer = LogBuffer + "\r\n";
                        }
                    }
                }
            }

            // Timing and the immediate flush work as in RefreshCurve.
            swRefresh.Stop();
            double elapsedMs = swRefresh.ElapsedMilliseconds;
            swRefresh.Reset();

            swRefresh.Start();
		
		
            if (elapsedMs >= 1.0)
            {
                TimerDataInHandle(TimerDataIn);
            }

        }



 

        /// <summary>
        /// Pausing only stops drawing. Buffers are still emptied on each tick, and real-time
        /// logging continues.
        /// </summary>
        private void TBtn_Stop_Click(object sender, RoutedEventArgs e)
        {
            if (TBtn_Stop.IsChecked==true)
            {
                CurveOnOff = false;//曲线停止重绘
            }
            else
            {
                CurveOnOff = true;//曲线开启重绘
            }
        }


        /// <summary>
        /// Lock object for LogBuffer and SWSaveLog, shared by the Refresh methods, the log timer
        /// and the save toggle.
        /// </summary>
        private object lockerLogSave = new object();
        /// <summary>
        /// Turning X autofit off also calls ResetSampling on the chart.
        /// </summary>
        private void Tbtn_AdaptX_Click(object sender, RoutedEventArgs e)
        {

            if (Tbtn_AdaptX.IsChecked == true)
            {
                waveBox.AutoFitX = true;
            }
            else
            {
                waveBox.AutoFitX = false;
                waveBox.ResetSampling();
            }
        }

        private void Tbtn_AdaptY_Click(object sender, RoutedEventArgs e)
        {
            if (Tbtn_AdaptY.IsChecked == true)
            {
                waveBox.AutoFitY = true;
            }
            else
            {
                waveBox.AutoFitY = false;
            }
        }

        /// <summary>
        /// Clears the series data; ranges are reset only while Y autofit is on.
        /// </summary>
        private void Btn_ClearCurve_Click(object sender, RoutedEventArgs e)
        {
            waveBox.ClearSeries();
            if (waveBox.AutoFitY == true)
            {
                waveBox.ResetSamplingAndRanges();
            }
        }



        private void Cbb_Limit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A value of 0 or less turns off the cache limit; the size is passed to the chart
            // either way.
            int bufferCount = (int)Cbb_Limit.SelectedValue;
            if(bufferCount <= 0)
            {
                waveBox.LimitCache = false;
            }
            else
            {
                waveBox.LimitCache = true;
            }
            waveBox.CacheSize = bufferCount;
        }

        /// <summary>
        /// Writes everything the chart holds to a tab-separated file. The header holds the time
        /// column and the curve names, followed by one row per sample index with its label and each
        /// series' raw value. These locals hide the real-time fields of the same names, so the live
        /// log is not touched.
        /// </summary>
        private void Btn_SaveCurve_Click(object sender, RoutedEventArgs e)
        {


            string LogBuffer;
            System.IO.StreamWriter SWSaveLog;
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = "曲线保存";
            saveFileDialog.Filter = "文本数据|*.csv";
            if (saveFileDialog.ShowDialog() != true)
                return;
            // The writer is created before the try block, and the finally block closes it even if
            // writing fails.
            SWSaveLog = new System.IO.StreamWriter(saveFileDialog.FileName);
            try
            {
                LogBuffer = "时间" + "\t";

                foreach(var Member in memberData)
                {
                    LogBuffer = LogBuffer + Member.Name+ "\t";
                }
                LogBuffer = LogBuffer.Remove(LogBuffer.Length - 1);
                SWSaveLog.WriteLine(LogBuffer);

                //数据体
                for(int i=0;waveBox.Series.Count != 0 && i< waveBox.Series[0].RawValues.Count; i++)
                {
                    LogBuffer = "";
                
                    // Each row starts with the chart's label at the same index, so Labels must be as
                    // long as RawValues.
                    LogBuffer = LogBuffer + waveBox.Labels[i] + "\t";
                    for(int j=0;j< waveBox.Series.Count; j++)
                    {
                        LogBuffer = LogBuffer+ waveBox.Series[j].RawValues[i] + "\t";
                    }
                    LogBuffer = LogBuffer.Remove(LogBuffer.Length - 1);
                    SWSaveLog.WriteLine(LogBuffer);
                    SWSaveLog.Flush();
                }
            }
            finally
            {
                SWSaveLog.Close();
            }
        }

        #region 实时保存

        /// <summary>
        /// Read by the Refresh methods to decide whether to append log rows.
        /// </summary>
        private bool RTSaveEnable = false;

        /// <summary>
        /// Starting opens an append-mode writer at a fixed subfolder of the working directory,
        /// named from the packet name and the time of day as _HH-mm-ss.csv. Characters invalid in
        /// file names are removed from the packet name, a header is written, and the five-second
        /// flush is armed. Stopping flushes what is left, halts the timer and closes the file.
        /// </summary>
        private void Tbtn_RTSave_Click(object sender, RoutedEventArgs e)
        {

            RTSaveEnable = (bool)Tbtn_RTSave.IsChecked;
            if (RTSaveEnable == true)
            {
                string stringTime;
                string FileName;
                string underline = "_";
                string path;
                // The first flush comes five seconds from now, and the callback re-arms itself
                // while saving stays on.
                timerLogSave.Change(5000, 0);
                DateTime now = DateTime.Now;
                stringTime = now.ToString("HH-mm-ss");

                string invalidChars = new string(Path.GetInvalidFileNameChars());
                string pattern = $"[{Regex.Escape(invalidChars)}]";

                if(Packet!=null)
                {
                    FileName = Packet.PacketName;
                }
                else
                {
                    FileName = "debug";
                }
                
                FileName = Regex.Replace(FileName, pattern, "");

                {
                    path = Directory.GetCurrentDirectory() + @"\实时保存";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                {
                    path = path + @"\";
                }
                {
                    path = path + FileName;
                }
                {
                    path = path + underline;
                }
                {
                    path = path + stringTime;
                }

                string stringName;
                string tab = "\t";
                stringName = "";
                stringName = stringName + "时间" + tab;
                foreach (var Member in memberData)
                {
                    stringName = stringName + Member.Name + tab;
                }

                path = path + ".csv";

                // In append mode, a restart within the same second writes into the same file,
                // after a second header.
                SWSaveLog = new System.IO.StreamWriter(path, true);
                SWSaveLog.AutoFlush = true;

                stringName = stringName.Remove(stringName.Length - 1);
                SWSaveLog.WriteLine(stringName);
            }
            else
            {
                // Writes out the remaining buffer before the writer is closed.
                timerLogSaveCallback(null);
                timerLogSave.Change(Timeout.Infinite, 0);
                lock (lockerLogSave)
                {
                    SWSaveLog.Close();
                    SWSaveLog = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Writes and clears LogBuffer under the lock. Re-arming only while RTSaveEnable is true
        /// makes the one-shot timer repeat every five seconds until saving stops.
        /// </summary>
        private void timerLogSaveCallback(object state)
        {
            lock (lockerLogSave)
            {
                // SWSaveLog is null once saving has stopped, so a late tick writes nothing.
                if (SWSaveLog != null)
                {
                    SWSaveLog.Write(LogBuffer);
                    LogBuffer = "";
                }
            }
            if (RTSaveEnable)
            {
                timerLogSave.Change(5000, 0);
            }
        }


    }
}
