/*
 * Main window of a Windows tool for a CAN interface reached over WinUSB. The constructor creates
 * the timers, loads saved settings into State and binds the controls to State or
 * State.PacketSender. It then starts USB hot-plug listening, loads syntax highlighting for the two
 * log editors and starts a background frame-parsing thread. The event handlers change State:
 * picking a mode always clears CANStatus, and the about window is reused if one is already open.
 * The packet-group loader reads a JSON file, rebinds the group selector and then starts another
 * worker thread.
 */
using Dragablz;
using Newtonsoft.Json;
using NCalc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml;
#pragma warning disable CA1416   // 仅可用于 Windows 平台

public partial class MainWindow : Window
{
    #region WinUSB设备属性
    public const string VendorTag = "SOLVALIN";

    /// <summary>
    /// USB 设备 接口GUID(用于通用WinUSB驱动. 如果是自定义驱动, 需要修改此处GUID)
    /// </summary>
    public const string DeviceInterfaceGuid = "{20A94BEE-2405-0105-3000-123456789A2F}";

    /// <summary>
    /// 65535 is the largest value an unsigned 16-bit number can hold.
    /// </summary>
    public const int MaxPortValue = 65535;

    public const int EndpointCount = 4;

    /// <summary>
    /// USB 设备类
    /// </summary>
    private MadWizard.WinUSBNet.USBDevice usbDevice = null;

    /// <summary>
    /// USB 热插拔监听类
    /// </summary>
    private MadWizard.WinUSBNet.USBNotifier usbNotifier = null;

    /// <summary>
    /// Holds the last MainWindow2 created by ShowAboutWindow; reuse is decided by scanning the open
    /// windows, not by this field.
    /// </summary>
    private MainWindow2 aboutWindow;
    #endregion

    #region //***************** dll *****************

    /// <summary>
    /// Standard Win32 values: -1 is INVALID_HANDLE_VALUE, -11 is STD_OUTPUT_HANDLE and 4 is
    /// ENABLE_VIRTUAL_TERMINAL_PROCESSING for SetConsoleMode.
    /// </summary>
    private const int InvalidHandleValue = -1;
    private const int StdOutputHandle = -11;
    private const uint VirtualTerminalModeFlag = 4u;
    private const string TerminalTitle = "SOLVALIN 终端";

    private bool consoleAllocated;

    /// <summary>
    /// kernel32 imports for creating, attaching, freeing and configuring a console next to the WPF
    /// window.
    /// </summary>
    [DllImport("kernel32.dll")]
    public static extern bool AllocConsole();
    [DllImport("kernel32.dll")]
    public static extern bool FreeConsole();
    [DllImport("kernel32.dll")]
    public static extern bool AttachConsole(int dwProcessId);
    [DllImport("kernel32.dll")]
    private static extern IntPtr GetConsoleWindow();
    [DllImport("kernel32.dll")]
    private static extern bool GetConsoleMode(IntPtr hConsoleHandle, out uint lpMode);
    [DllImport("kernel32.dll")]
    private static extern bool SetConsoleMode(IntPtr hConsoleHandle, uint dwMode);
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern IntPtr GetStdHandle(int nStdHandle);
    /// <summary>
    /// user32 imports for locating and showing or hiding native windows and removing entries from a
    /// window's system menu.
    /// </summary>
    [DllImport("User32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int cmdShow);
    [DllImport("User32.dll")]
    private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    [DllImport("user32.dll")]
    private static extern IntPtr GetSystemMenu(IntPtr hWnd, IntPtr bRevert);
    [DllImport("user32.dll")]
    private static extern IntPtr RemoveMenu(IntPtr hMenu, int nPos, int flags);
    [DllImport("user32.dll")]
    public static extern int DeleteMenu(IntPtr hMenu, int nPosition, int wFlags);
    #endregion

    #region //***************** var *****************

    /// <summary>
    /// All four are System.Threading.Timer instances, so their callbacks run on thread-pool threads
    /// rather than the UI thread and may overlap with it.
    /// </summary>
    private System.Threading.Timer pollTimer;
    private System.Threading.Timer flushTimer;
    private StreamWriter logWriter;
    private System.Threading.Timer CycleTimer;
    private int CycleIndex;
    private System.Threading.Timer refreshTimer;
    private byte[] receiveBuffer;
    private const byte FrameHeader = 74;
    private byte frameFlag;
    private int frameIndex;
    private FilterWindow filterWindow;

    /// <summary>
    /// Bound to MenuDeviceList, so changes to this collection show up in that menu through the
    /// binding.
    /// </summary>
    ObservableCollection<UsbDeviceName> deviceItems = new ObservableCollection<UsbDeviceName>();

    /// <summary>
    /// Shared view model: it is filled by SettingsRegistry, is the window DataContext and is the
    /// source for most control bindings, so renaming one of its properties breaks those bindings.
    /// </summary>
    public CanDeviceSettings State = new CanDeviceSettings();

    /// <summary>
    /// LoadPacketGroups replaces this field wholesale, and GroupComboBox is re-pointed at the new
    /// instance afterwards.
    /// </summary>
    ObservableCollection<publicType.PacketGroupL0> packetGroups = new ObservableCollection<publicType.PacketGroupL0>();

    /// <summary>
    /// Each StringBuilder here is paired with the lock object declared after it; StringBuilder is
    /// not thread-safe, so access from more than one thread must hold the paired lock.
    /// </summary>
    StringBuilder inputBuffer = CreateStringBuilder();
    object inputLock = CreateLockObject();

    StringBuilder errLog = CreateStringBuilder();
    object errLogLock = CreateLockObject();

    readonly int maxLogLength = 10000;

    StringBuilder logBuffer = CreateStringBuilder();

    object logLock = CreateLockObject();

    Stopwatch cycleStopwatch = CreateStopwatch();

    #region ~~~Hard界面参数~~~
    publicType.HardParam hardParam1 = new publicType.HardParam();

    publicType.HardParam hardParam2 = new publicType.HardParam();

    publicType.HardParam baudParam = new publicType.HardParam();

    publicType.HardParam dataBaudParam = new publicType.HardParam();

    publicType.HardParam clockParam = new publicType.HardParam();

    publicType.HardParam hardParam6 = new publicType.HardParam();

    publicType.HardParam hardParam7 = new publicType.HardParam();

    publicType.HardParam brsParam = new publicType.HardParam();

    publicType.HardParam canFdClkParam = new publicType.HardParam();

    publicType.HardParam canParam = new publicType.HardParam();

    publicType.HardParam fdParam = new publicType.HardParam();

    publicType.HardParam dataIncParam = new publicType.HardParam();

    publicType.HardParam bootParam = new publicType.HardParam();

    #endregion

    /// <summary>
    /// Both events start non-signalled and are manual-reset, so once Set they stay signalled and
    /// release every waiter until Reset is called.
    /// </summary>
    EventWaitHandle[] waitHandles = new EventWaitHandle[] { CreateWaitHandle(false, EventResetMode.ManualReset), CreateWaitHandle(false, EventResetMode.ManualReset) };

    /// <summary>
    /// Queue&lt;byte&gt; is not thread-safe; a producer and a consumer on different threads need
    /// outside locking.
    /// </summary>
    Queue<byte> receiveQueue = new Queue<byte>();
    List<byte> byteList = new List<byte>();

    int bufferOffset = 2;
    byte startMarker = 0xFF;
    List<byte> allowedBytes = new List<byte> { 0xAA, 0xAB, 0xAC, 0xAD, 0xAE, 0xAF, 0xB0 };
    /// <summary>
    /// Manual-reset and initially non-signalled, like the pair above.
    /// </summary>
    EventWaitHandle receiveDoneEvent = CreateWaitHandle(false, EventResetMode.ManualReset);
    #endregion

    #region //***************** ui线程 *****************

    [MethodImpl(MethodImplOptions.NoInlining)]
    public MainWindow()
    {
        // A due time of Timeout.Infinite disables the timer, so the cyclic sender does not run
        // until it is restarted. The 1000 ms period given at creation is replaced by the change
        // call.
        CycleTimer = CreateTimer(new TimerCallback(RunCycleSend), null, 0, 1000);
        ChangeTimer(CycleTimer, Timeout.Infinite, 0);//不启动线程

        // Same create-then-disable pattern: flushTimer starts idle.
        flushTimer = CreateTimer(new TimerCallback(FlushLogFile), null, 0, 100);
        ChangeTimer(flushTimer, Timeout.Infinite, 0);
        // pollTimer is not changed afterwards, so UpdateCounters first fires at once (due time 0)
        // and then every 100 ms, which can happen while the rest of this constructor is still
        // running.
        pollTimer = CreateTimer(new TimerCallback(UpdateCounters), null, 0, 100);
        // Rearms flushTimer to call FlushLogFile once after 10 ms; a period of 0 means it does not
        // repeat.
        ChangeTimer(flushTimer, 10, 0);

        // refreshTimer also starts idle until it is changed elsewhere.
        refreshTimer = CreateTimer(new TimerCallback(UpdateCycleTime), null, 0, 100);
        ChangeTimer(refreshTimer, Timeout.Infinite, 0);

        // Must come before the steps below, which reference the named controls that
        // InitializeComponent creates.
        InitializeComponent();

        // State is passed in, so whatever the loader sets lands on the same object the bindings
        // below use.
        SettingsRegistry.LoadSettings(State);

        //尺寸自适应调整
        if (State.WinWidth > 500 && State.WinWidth < 1920 && State.WinHeight > 500 && State.WinHeight < 1920)
        {
            SetWidth(State.WinWidth);
            SetHeight(State.WinHeight);
        }
        if (State.IsMaxState)
        {
            SetWindowState(this, WindowState.Maximized);
        }

        // Window-level DataContext; each explicit assignment below sets that control's context
        // directly, and MenuDeviceList gets deviceItems instead of State.
        SetDataContext(this, State);
        AssignDataContext(MenuFullClear, State);
        AssignDataContext(MenuLogTime, State);
        AssignDataContext(MenuLineNumbers, State);
        AssignDataContext(MenuFrameDetails, State);
        AssignDataContext(MenuDeviceList, deviceItems);
        AssignDataContext(AddressTextBox, State);
        AssignDataContext(MenuConnect, State);
        AssignDataContext(ModeComboBox, State);
        AssignDataContext(CanBaudTextBox, State);
        AssignDataContext(SecondaryComboBox, State);
        AssignDataContext(FdBaudTextBox, State);
        AssignDataContext(LogoImage, State);
        AssignDataContext(AddressButton, State);
        AssignDataContext(ViewModeToggle, State);
        AssignDataContext(CanStartCheckBox, State);
        AssignDataContext(OptionsPanel, State);
        AssignDataContext(PacketListsCheckBox, State);
        AssignDataContext(CycleSendCheckBox, State);
        AssignDataContext(TxLogToggle, State);
        AssignDataContext(DetailToggle, State);
        AssignDataContext(RxLogToggle, State);
        AssignDataContext(LogTimeToggle, State);
        AssignDataContext(FullClearToggle, State);
        AssignDataContext(ErrorLogToggle, State);
        AssignDataContext(GroupPanel, State);
        AssignDataContext(RecvParseCheckBox, State);
        AssignDataContext(RealTimeLogButton, State);
        AssignDataContext(CycleTimesTextBox, State);
        AssignDataContext(CycleRemainTextBlock, State);
        // These sender controls bind to State.PacketSender rather than State, so their paths resolve
        // against that object.
        AssignDataContext(SenderIdTypeComboBox, State.PacketSender);
        AssignDataContext(SenderFdCheckBox, State.PacketSender);
        AssignDataContext(SenderBrsCheckBox, State.PacketSender);
        AssignDataContext(SenderRemoteComboBox, State.PacketSender);
        AssignDataContext(SenderIdTextBox, State.PacketSender);
        AssignDataContext(SenderLenComboBox, State.PacketSender);
        AssignDataContext(SenderDataTextBox, State.PacketSender);

        //USB 热插拔监听
        usbNotifier = CreateUsbNotifier(Module.ek<string>(171465735));
        // Arrival and removal share the OnUsbEvent handler.
        AddArrivalHandler(usbNotifier, new MadWizard.WinUSBNet.USBEventHandler(OnUsbEvent));
        AddRemovalHandler(usbNotifier, new MadWizard.WinUSBNet.USBEventHandler(OnUsbEvent));
        // Fills the device list once at start-up; the handlers above cover later plug and unplug
        // events.
        RefreshDeviceList();

        // An undo limit of 0 plus clearing means neither log editor keeps undo history for the
        // text written into it.
        SetUndoSizeLimit(GetUndoStack(GetDocument(LogEditor)), 0);
        ClearUndoHistory(GetUndoStack(GetDocument(LogEditor)));
        SetUndoSizeLimit(GetUndoStack(GetDocument(ErrorLogEditor)), 0);
        ClearUndoHistory(GetUndoStack(GetDocument(ErrorLogEditor)));

        // 加载编辑器的语法高亮
        try
        {
            // The resource name is the lower-cased assembly name plus a suffix. If the resource is
            // missing or the XML is invalid, the exception goes to the catch below, and that
            // editor, plus any editor handled after it in this block, stays without highlighting.
            string inputResource = ConcatStrings(ToLowerCase(GetAssemblyNameValue(GetAssemblyName(GetCurrentAssembly()))), Module.ej<string>(-1696163132));
            using (XmlReader reader = CreateXmlReader(GetManifestStream(GetCurrentAssembly(), inputResource)))
            {
                SetSyntaxHighlighting(LogEditor, LoadHighlighting(reader, GetHighlightingManager()));
            }
            string outputResource = ConcatStrings(ToLowerCase(GetAssemblyNameValue(GetAssemblyName(GetCurrentAssembly()))), Module.ej<string>(-342020408));
            using (XmlReader reader = CreateXmlReader(GetManifestStream(GetCurrentAssembly(), outputResource)))
            {
                SetSyntaxHighlighting(ErrorLogEditor, LoadHighlighting(reader, GetHighlightingManager()));
            }
        }
        catch
        {
            // 忽略加载错误
        }
        // Started last, after every field and binding above is set up.
        StartThread(CreateThread(new ThreadStart(ParseReceivedFrames)));
    }
    #endregion

    #region //***************** Event *****************

    /// <summary>
    /// 打开原厂网页
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnHelpClicked(object sender, RoutedEventArgs e)
    {
        try
        {
            // UseShellExecute = true makes the shell open the address in the default handler; any
            // failure to launch is swallowed.
            System.Diagnostics.Process.Start(new ProcessStartInfo("https://project-home.example") { UseShellExecute = true });
        }
        catch
        {
        }
    }
    #region 界面跳转
    /// <summary>
    /// 已打开的窗口置为最上层, 否则新建窗口
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ShowAboutWindow(object sender, RoutedEventArgs e)
    {
        // Every open MainWindow2 is activated and restored to normal state. A new one is created
        // only when none exists.
        bool found = false;
        foreach (Window window in Application.Current.Windows)
        {
            if (window.GetType().Equals(typeof(MainWindow2)))
            {
                window.Activate();
                window.WindowState = WindowState.Normal;
                found = true;
            }
        }
        if (!found)
        {
            // A null sender means a call from code rather than a click, and that case passes true
            // to the constructor.
            if (sender != null)
            {
                aboutWindow = new MainWindow2(this, false);
            }
            else
            {
                aboutWindow = new MainWindow2(this, true);
            }
            // Owner makes the new window stay above this one, and WPF closes owned windows when
            // their owner closes.
            aboutWindow.Owner = this;
            aboutWindow.Show();
        }
    }

    private void OnLogTimeClick(object sender, RoutedEventArgs e)
    {

    }

    private void OnLineNumbersClick(object sender, RoutedEventArgs e)
    {

    }

    private void OnFrameDetailsClick(object sender, RoutedEventArgs e)
    {

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnModeMenuClick(object sender, RoutedEventArgs e)
    {
        // Precondition: sender must be a MenuItem, or the Name read below throws. A name that
        // matches none of the four leaves Mode unchanged but still clears CANStatus.
        MenuItem menuItem = sender as MenuItem;
        if (menuItem.Name == Module.eh<string>(1605887544))
        {
            State.Mode = publicType.ModeTypeDef.Normal;
        }
        else if (menuItem.Name == Module.eh<string>(-857352375))
        {
            State.Mode = publicType.ModeTypeDef.Silent;
        }
        else if (menuItem.Name == Module.ek<string>(-1518755943))
        {
            State.Mode = publicType.ModeTypeDef.LoopBack;
        }
        else if (menuItem.Name == Module.ej<string>(-1039637780))
        {
            State.Mode = publicType.ModeTypeDef.Silent_LoopBack;
        }
        // Any mode selection turns CANStatus off.
        State.CANStatus = false;
    }

    private void OnMenuMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Marking the press as handled stops further handling of it on an item that is already
        // checked.
        if (((MenuItem)sender).IsChecked) //已选中的项不再响应
        {
            e.Handled = true;
        }
    }
    #endregion

    /// <summary>
    /// 读取报文组信息
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LoadPacketGroups(object sender, RoutedEventArgs e)
    {
        // The path is an environment variable's value followed by two fixed parts. A missing file
        // or invalid JSON is swallowed and leaves the previous packetGroups in place.
        string tmp = "";
        try
        {
            using FileStream fileStream = new FileStream(ReadEnvironmentVariable(Module.eg<string>(-367964949)) + Module.ek<string>(-1589519447) + Module.ek<string>(1578633397), FileMode.Open);
            using StreamReader streamReader = new StreamReader(fileStream);
            tmp = streamReader.ReadToEnd();
            packetGroups = JsonConvert.DeserializeObject<ObservableCollection<publicType.PacketGroupL0>>(tmp);
            streamReader.Close();
            fileStream.Close();
        }
        catch
        {
        }
        // A file containing the JSON literal null deserializes to null, so it is replaced with an
        // empty collection here.
        if (packetGroups == null)
        {
            packetGroups = new ObservableCollection<publicType.PacketGroupL0>();
        }
        // The selection handler runs with null arguments before the new groups become the
        // ItemsSource, so it must accept nulls.
        AssignDataContext(GroupComboBox, State);
        OnGroupSelectionChanged(null, null);
        SetItemsSource(GroupComboBox, packetGroups);
        // TryLoadSoftInfo runs on its own thread only after the groups are bound.
        StartWorkerThread(CreateThread(new ThreadStart(TryLoadSoftInfo)));
    }

    #endregion
}
