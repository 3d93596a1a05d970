/*
 * Gathers MainWindow's key-to-text table and the routines that reset the idle view, move buffered
 * receive and error text into the two log editors, and replay a group's initial packets. It also
 * holds a long run of one-line static wrappers over WPF, AvalonEdit, WinUSBNet, WMI, file,
 * reflection, threading and BitConverter calls. The packet replay blocks its thread during delays,
 * and its only UI work goes through InvokeOnDispatcher to rebind the send button. The flush
 * methods touch editors directly and hold the lock that guards each buffer while copying it. Apart
 * from CreateXmlReader, which also clears the resolver, the wrappers add nothing to the member
 * they call.
 */
#pragma warning disable CS1591

using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using MadWizard.WinUSBNet;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using System.Xml;


/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : System.Windows.Window
{
    /// <summary>
    /// Maps console keys to the terminal text sent for them. The @ prefix makes each value
    /// verbatim, so it holds a literal backslash followed by x1B and the rest exactly as written,
    /// not a control character.
    /// </summary>
    private static Dictionary<System.ConsoleKey, string> keyNames = new Dictionary<System.ConsoleKey, string>()
    {
        {ConsoleKey.UpArrow,@"\x1B[A"},
        {ConsoleKey.DownArrow,@"\x1B[B"},
        {ConsoleKey.RightArrow,@"\x1B[C"},
        {ConsoleKey.LeftArrow,@"\x1B[D"},
        {ConsoleKey.Home,@"\x1B[H"},
        {ConsoleKey.End,@"\x1B[F"},
        {ConsoleKey.Insert,@"\x1B[2~"},
        {ConsoleKey.Delete,@"\x1B[3~"},
        {ConsoleKey.PageUp,@"\x1B[5~"},
        {ConsoleKey.PageDown,@"\x1B[6~"},
        {ConsoleKey.F1,@"\x1B[[A"},
        {ConsoleKey.F2,@"\x1B[[B"},
        {ConsoleKey.F3,@"\x1B[[C"},
        {ConsoleKey.F4,@"\x1B[[D"},
        {ConsoleKey.F5,@"\x1B[[E"},
        {ConsoleKey.F6,@"\x1B[17~"},
        {ConsoleKey.F7,@"\x1B[18~"},
        {ConsoleKey.F8,@"\x1B[19~"},
        {ConsoleKey.F9,@"\x1B[20~"},
        {ConsoleKey.F10,@"\x1B[21~"},
        {ConsoleKey.F11,@"\x1B[23~"},
        {ConsoleKey.F12,@"\x1B[24~"},
    };

    /// <summary>
    /// Any exception thrown by LoadSoftInfo is caught and discarded, so callers carry on whether or
    /// not the load completed.
    /// </summary>
    private void TryLoadSoftInfo()
    {
        try
        {
            LoadSoftInfo();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns the window to its idle state: the content grid accepts input again, progress goes
    /// back to 0, the status text is emptied and the progress panel is hidden. Hidden, unlike
    /// Collapsed, keeps the panel's layout space, so the window does not reflow. It sets control
    /// properties directly, so it must run on the UI thread.
    /// </summary>
    private void ResetView()
    {
        SetEnabled(ContentGrid, true);
        SetProgressValue(SendProgress, 0);
        SetText(StatusText, "");
        SetVisibility(ProgressPanel, System.Windows.Visibility.Hidden);
    }
    private void FlushInput()
    {
        // inputLock is held across the append and the Clear. Code that takes the same lock
        // therefore cannot add text to inputBuffer between the copy and the emptying, so no text
        // is lost or shown twice.
        lock (inputLock)
        {
            // With FullClear set, the log shows only the newest batch. The editor is cleared
            // first, unless its extent height is already 0 and nothing is laid out to clear.
            if (State.FullClear && (GetEditorExtent(LogEditor) != 0d))
            {
                ClearEditor(LogEditor);
            }
            AppendEditorText(LogEditor, ToStringValue(inputBuffer));
            ScrollEditorToEnd(LogEditor);
            ClearBuilder(inputBuffer);
        }
    }
    private void FlushOutput()
    {
        // Uses the same copy-then-empty pattern as FlushInput, under errLogLock. This method never
        // clears the error editor, so that log only grows.
        lock (errLogLock)
        {
            AppendEditorText(ErrorLogEditor, ToStringValue(errLog));
            ScrollEditorToEnd(ErrorLogEditor);
            ClearBuilder(errLog);
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SendInitPackets()
    {
        // The selected group is indexed directly, so an out-of-range GroupSelectIndex throws
        // before anything is sent. Unchecked items are skipped with no delay. Example: checked A
        // returns RetOK with Delay 20 and checked B returns RetTimeout, then C. A is sent, the
        // thread sleeps 20 ms, B logs the timeout, and C is never sent.
        foreach (var item_in in packetGroups[State.GroupSelectIndex].InitSendList)
        {
            publicType.PacketSendL1 item = item_in;
            if (item.Checked)
            {
                // Sends with the item's own FD and BRS flags and a null last argument; the result
                // decides whether the sequence continues.
                MainWindow.SendResult retValue = SendCanPacket(item, item.FD, item.BRS, null);
                if (retValue == MainWindow.SendResult.RetOK)
                {
                    // The delay applies only after a successful send, and Thread.Sleep blocks the
                    // calling thread for the whole period.
                    WaitDelay(item.Delay);
                }
                else if (retValue == MainWindow.SendResult.RetTimeout)
                {
                    LogRx("⌛:Time Out");
                    break;
                }
                else if (retValue == MainWindow.SendResult.RetNotOpen)
                {
                    LogRx("⚠️:Port not open");
                    break;
                }
                else if (retValue == MainWindow.SendResult.RetDisconnect)
                {
                    LogRx("😶‍:Dis connect");
                    break;
                }
                else if (retValue == MainWindow.SendResult.RetWaiting)
                {
                    LogRx("⌛");
                    break;
                }
                else if (retValue == MainWindow.SendResult.RetBusy)
                {
                    LogRx("⚠️:Busy");
                    break;
                }
                else
                {
                    // A result not handled above also stops the sequence, but writes no log line.
                    break;
                }
            }
        }
        // Reached whether the loop ran to the end or stopped early. Dispatcher.Invoke is
        // synchronous, so this method returns only after BindSendButton has run on the window's
        // thread.
        InvokeOnDispatcher(GetDispatcher(this), BindSendButton);
    }
    private void BindSendButton()
    {
        // Subscribes OnStartClick to the button's Click. This must happen on the UI thread, which
        // is why SendInitPackets reaches it through the dispatcher.
        AddClickHandler(SendAllButton, OnStartClick);
    }

    internal static StringBuilder CreateStringBuilder()
    {
        return new StringBuilder();
    }
    internal static object CreateLockObject()
    {
        return new object();
    }
    internal static Stopwatch CreateStopwatch()
    {
        return new Stopwatch();
    }
    internal static EventWaitHandle CreateWaitHandle(bool initialState, EventResetMode mode)
    {
        return new EventWaitHandle(initialState, mode);
    }
    /// <summary>
    /// dueTime and period are in milliseconds. Timeout.Infinite as dueTime keeps the timer from
    /// starting; as period, it makes the timer fire only once.
    /// </summary>
    internal static Timer CreateTimer(TimerCallback callback, object state, int dueTime, int period)
    {
        return new Timer(callback, state, dueTime, period);
    }
    /// <summary>
    /// Reschedules an existing timer under the same millisecond rules as CreateTimer and returns
    /// whether the change was applied.
    /// </summary>
    internal static bool ChangeTimer(Timer timer, int dueTime, int period)
    {
        return timer.Change(dueTime, period);
    }
    internal void SetWidth(double width)
    {
        this.Width = width;
    }
    internal void SetHeight(double height)
    {
        this.Height = height;
    }
    internal static void SetWindowState(Window window, WindowState state)
    {
        window.WindowState = state;
    }
    internal static void SetDataContext(FrameworkElement element, object context)
    {
        element.DataContext = context;
    }
    internal static void AssignDataContext(FrameworkElement element, object context)
    {
        element.DataContext = context;
    }
    internal static USBNotifier CreateUsbNotifier(string guid)
    {
        // Watches for arrival and removal of devices with the given interface GUID. Handlers are
        // attached through AddArrivalHandler and AddRemovalHandler.
        return new USBNotifier(guid);
    }
    internal static void AddArrivalHandler(USBNotifier notifier, USBEventHandler handler)
    {
        notifier.Arrival += handler;
    }
    internal static void AddRemovalHandler(USBNotifier notifier, USBEventHandler handler)
    {
        notifier.Removal += handler;
    }
    internal static TextDocument GetDocument(TextEditor editor)
    {
        return editor.Document;
    }
    internal static UndoStack GetUndoStack(TextDocument document)
    {
        return document.UndoStack;
    }
    internal static void SetUndoSizeLimit(UndoStack stack, int limit)
    {
        stack.SizeLimit = limit;
    }
    internal static void ClearUndoHistory(UndoStack stack)
    {
        stack.ClearAll();
    }
    internal static Assembly GetCurrentAssembly()
    {
        return Assembly.GetExecutingAssembly();
    }
    internal static AssemblyName GetAssemblyName(Assembly assembly)
    {
        return assembly.GetName();
    }
    internal static string GetAssemblyNameValue(AssemblyName name)
    {
        return name.Name;
    }
    internal static string ToLowerCase(string text)
    {
        // Uses the current culture's casing rules.
        return text.ToLower();
    }
    internal static string ConcatStrings(string first, string second)
    {
        return first + second;
    }
    /// <summary>
    /// Returns null when no resource with exactly that name is embedded, so the result must be
    /// checked before reading.
    /// </summary>
    internal static Stream GetManifestStream(Assembly assembly, string name)
    {
        return assembly.GetManifestResourceStream(name);
    }
    internal static XmlTextReader CreateXmlReader(Stream stream)
    {
        XmlTextReader reader = new XmlTextReader(stream);
        // Clearing XmlResolver stops the reader from resolving external entities or DTDs the
        // document refers to, so only the given stream is read.
        reader.XmlResolver = null;
        return reader;
    }
    internal static HighlightingManager GetHighlightingManager()
    {
        return HighlightingManager.Instance;
    }
    internal static IHighlightingDefinition LoadHighlighting(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
    {
        // Parses an XSHD definition from the reader; the resolver supplies any definitions the
        // file imports by name.
        return HighlightingLoader.Load(reader, resolver);
    }
    internal static void SetSyntaxHighlighting(TextEditor editor, IHighlightingDefinition definition)
    {
        editor.SyntaxHighlighting = definition;
    }
    internal static void DisposeObject(IDisposable disposable)
    {
        disposable.Dispose();
    }
    internal static Thread CreateThread(ThreadStart start)
    {
        return new Thread(start);
    }
    internal static void StartThread(Thread thread)
    {
        thread.Start();
    }
    internal static Process StartProcess(string fileName)
    {
        // UseShellExecute lets Process.Start open a URL or document with its associated program
        // instead of treating it as an executable. The returned Process can be null when no new
        // process is started.
        return Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
    }
    internal static Application GetCurrentApplication()
    {
        return Application.Current;
    }
    internal static WindowCollection GetWindows(Application application)
    {
        return application.Windows;
    }
    internal static IEnumerator GetWindowEnumerator(WindowCollection windows)
    {
        // ReadCurrent gives a defined value only after MoveNextEntry has returned true.
        return windows.GetEnumerator();
    }
    internal static object ReadCurrent(IEnumerator enumerator)
    {
        return enumerator.Current;
    }
    internal static Type GetObjectType(object value)
    {
        return value.GetType();
    }
    internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
    {
        return Type.GetTypeFromHandle(handle);
    }
    internal static bool TypesEqual(Type first, Type second)
    {
        // Compares Type objects by reference. The runtime keeps one Type instance per type, so
        // this tests exact type identity and ignores inheritance.
        return first == second;
    }
    internal static bool ActivateWindow(Window window)
    {
        return window.Activate();
    }
    internal static void RestoreWindowState(Window window, WindowState state)
    {
        window.WindowState = state;
    }
    internal static bool MoveNextEntry(IEnumerator enumerator)
    {
        return enumerator.MoveNext();
    }
    internal static void SetOwnerWindow(Window window, Window owner)
    {
        window.Owner = owner;
    }
    internal static void ShowWindow(Window window)
    {
        window.Show();
    }
    internal static string GetElementName(FrameworkElement element)
    {
        return element.Name;
    }
    internal static bool StringsEqual(string first, string second)
    {
        return first == second;
    }
    internal static bool IsMenuItemChecked(MenuItem item)
    {
        return item.IsChecked;
    }
    internal static void SetHandled(RoutedEventArgs args, bool handled)
    {
        args.Handled = handled;
    }
    internal static string ReadEnvironmentVariable(string name)
    {
        // Returns null when the variable is not set.
        return Environment.GetEnvironmentVariable(name);
    }
    internal static FileStream OpenFile(string path, FileMode mode)
    {
        // FileMode decides what happens to an existing or missing file: Open throws when the file
        // is missing, and Create truncates an existing one.
        return File.Open(path, mode);
    }
    internal static StreamReader CreateStreamReader(Stream stream)
    {
        return new StreamReader(stream);
    }
    internal static string ReadToEnd(TextReader reader)
    {
        return reader.ReadToEnd();
    }
    internal static void CloseReader(TextReader reader)
    {
        // Closing a StreamReader also closes the stream it wraps.
        reader.Close();
    }
    internal static void CloseStream(Stream stream)
    {
        stream.Close();
    }
    internal static void SetItemsSource(ItemsControl control, IEnumerable source)
    {
        control.ItemsSource = source;
    }
    internal static void StartWorkerThread(Thread thread)
    {
        thread.Start();
    }
    internal static bool NotEqualStrings(string first, string second)
    {
        return first != second;
    }
    internal static Dispatcher GetDispatcher(DispatcherObject dispatcherObject)
    {
        return dispatcherObject.Dispatcher;
    }
    internal static void InvokeOnDispatcher(Dispatcher dispatcher, Action action)
    {
        // Runs the action on the dispatcher's thread and blocks until it finishes. An exception
        // thrown by the action is rethrown to the caller.
        dispatcher.Invoke(action);
    }
    internal static string SerializeToJson(object value)
    {
        return JsonConvert.SerializeObject(value);
    }
    internal static ManagementObjectSearcher CreateManagementSearcher(string query)
    {
        // The WQL query does not run until GetManagementObjects calls Get.
        return new ManagementObjectSearcher(query);
    }
    internal static ManagementObjectCollection GetManagementObjects(ManagementObjectSearcher searcher)
    {
        return searcher.Get();
    }
    internal static ManagementObjectCollection.ManagementObjectEnumerator GetManagementEnumerator(ManagementObjectCollection collection)
    {
        return collection.GetEnumerator();
    }
    internal static ManagementBaseObject ReadManagementObject(ManagementObjectCollection.ManagementObjectEnumerator enumerator)
    {
        return enumerator.Current;
    }
    internal static object GetManagementProperty(ManagementBaseObject managementObject, string propertyName)
    {
        // Looks up the WMI object's property by name. The stored value can be null, which
        // ToStringValue does not accept.
        return managementObject[propertyName];
    }
    internal static string ToStringValue(object value)
    {
        // Calls ToString on the object itself, so a null value throws NullReferenceException.
        return value.ToString();
    }
    internal static string TrimText(string text)
    {
        return text.Trim();
    }
    internal static bool MoveNextManagementObject(ManagementObjectCollection.ManagementObjectEnumerator enumerator)
    {
        return enumerator.MoveNext();
    }
    internal static string SubstringText(string text, int startIndex, int length)
    {
        // Throws ArgumentOutOfRangeException when startIndex plus length runs past the end. For
        // "ABCDEF" with 2 and 3, the result is "CDE".
        return text.Substring(startIndex, length);
    }
    internal static bool DirectoryExists(string path)
    {
        return Directory.Exists(path);
    }
    internal static DirectoryInfo CreateDirectory(string path)
    {
        return Directory.CreateDirectory(path);
    }
    internal static FileStream CreateFileStream(string path, FileMode mode)
    {
        return new FileStream(path, mode);
    }
    internal static StreamWriter CreateStreamWriter(Stream stream)
    {
        return new StreamWriter(stream);
    }
    internal static void WriteText(TextWriter writer, string text)
    {
        writer.Write(text);
    }
    internal static void FlushWriter(TextWriter writer)
    {
        writer.Flush();
    }
    internal static void CloseWriter(TextWriter writer)
    {
        // Close flushes any buffered text before releasing the stream.
        writer.Close();
    }
    internal static int GetExitCode()
    {
        return Environment.ExitCode;
    }
    internal static void ExitApplication(int exitCode)
    {
        // Ends the process at once with the given code; nothing after this call runs.
        Environment.Exit(exitCode);
    }
    internal static Rect GetRestoreBounds(Window window)
    {
        // Returns the window's normal size and position even while it is minimized or maximized,
        // which suits storing for a later restore.
        return window.RestoreBounds;
    }
    internal static WindowState GetWindowState(Window window)
    {
        return window.WindowState;
    }
    internal static USBInterfaceCollection GetUsbInterfaces(USBDevice device)
    {
        return device.Interfaces;
    }
    internal static USBInterface GetUsbInterface(USBInterfaceCollection interfaces, int index)
    {
        return interfaces[index];
    }
    internal static USBPipeCollection GetUsbPipes(USBInterface usbInterface)
    {
        return usbInterface.Pipes;
    }
    internal static USBPipe GetUsbPipe(USBPipeCollection pipes, byte address)
    {
        // Looks the pipe up by its endpoint address, not by its position in the collection.
        return pipes[address];
    }
    internal static IAsyncResult BeginReadPipe(USBPipe pipe, byte[] buffer, int offset, int length, AsyncCallback callback, object state)
    {
        // Starts an asynchronous read of up to length bytes into buffer at offset. The callback
        // runs when the transfer completes, and the buffer must stay untouched until then.
        return pipe.BeginRead(buffer, offset, length, callback, state);
    }
    internal static void AbortPipe(USBPipe pipe)
    {
        // Cancels the transfers pending on the pipe.
        pipe.Abort();
    }
    internal static USBDeviceInfo[] GetUsbDevices(string guid)
    {
        // Lists the attached devices that expose the interface GUID; an empty array means none are
        // present.
        return USBDevice.GetDevices(guid);
    }
    internal static int GetPid(USBDeviceInfo info)
    {
        return info.PID;
    }
    internal static int GetVid(USBDeviceInfo info)
    {
        return info.VID;
    }
    internal static USBDevice CreateUsbDevice(USBDeviceInfo info)
    {
        return new USBDevice(info);
    }
    internal static string GetDevicePath(USBDeviceInfo info)
    {
        return info.DevicePath;
    }
    internal static int GetBcdDevice(USBDeviceInfo info)
    {
        return info.BcdDevice;
    }
    internal static USBDeviceDescriptor GetDescriptor(USBDevice device)
    {
        return device.Descriptor;
    }
    internal static string GetPathName(USBDeviceDescriptor descriptor)
    {
        return descriptor.PathName;
    }
    internal static void DisposeUsbDevice(USBDevice device)
    {
        device.Dispose();
    }
    internal static object GetDataContext(FrameworkElement element)
    {
        return element.DataContext;
    }
    internal static string ToUpperCase(string text)
    {
        return text.ToUpper();
    }
    internal static bool EqualsText(string first, string second)
    {
        return string.Equals(first, second);
    }
    internal static KeyboardDevice GetKeyboardDevice(KeyboardEventArgs args)
    {
        return args.KeyboardDevice;
    }
    internal static ModifierKeys GetModifiers(KeyboardDevice device)
    {
        return device.Modifiers;
    }
    internal static Key GetKey(KeyEventArgs args)
    {
        return args.Key;
    }
    internal static int GetLength(StringBuilder builder)
    {
        return builder.Length;
    }
    internal static string ConcatFour(string first, string second, string third, string fourth)
    {
        return first + second + third + fourth;
    }
    internal static void EnterMonitor(object lockObject, ref bool lockTaken)
    {
        // lockTaken must be false on entry and is set to true only once the lock is held. Pair
        // each true result with exactly one ExitMonitor, normally in a finally block, because
        // exiting a lock the thread does not own throws SynchronizationLockException.
        Monitor.Enter(lockObject, ref lockTaken);
    }
    internal static StringBuilder AppendText(StringBuilder builder, string text)
    {
        return builder.Append(text);
    }
    internal static void ExitMonitor(object lockObject)
    {
        Monitor.Exit(lockObject);
    }
    internal static DocumentLine GetLineByNumber(TextDocument document, int number)
    {
        // AvalonEdit numbers lines from 1, so 0 or a number above the line count throws.
        return document.GetLineByNumber(number);
    }
    internal static int GetLineOffset(DocumentLine line)
    {
        return line.Offset;
    }
    internal static int GetLineLength(DocumentLine line)
    {
        // Length excludes the line delimiter, so offset plus length ends just before the newline.
        return line.Length;
    }
    internal static string GetTextRange(TextDocument document, int offset, int length)
    {
        // Reads length characters starting at offset; the whole range must lie inside the
        // document.
        return document.GetText(offset, length);
    }
    internal static StringBuilder AppendLineText(StringBuilder builder, string text)
    {
        return builder.AppendLine(text);
    }
    internal static SaveFileDialog CreateSaveDialog()
    {
        return new SaveFileDialog();
    }
    internal static void SetFileName(FileDialog dialog, string fileName)
    {
        dialog.FileName = fileName;
    }
    internal static void SetFilter(FileDialog dialog, string filter)
    {
        // The filter pairs each label with a pattern, all separated by |, for example
        // "Text|*.txt|All|*.*".
        dialog.Filter = filter;
    }
    internal static void SetEnabled(UIElement element, bool value)
    {
        element.IsEnabled = value;
    }
    internal static void SetProgressValue(System.Windows.Controls.Primitives.RangeBase range, double value)
    {
        range.Value = value;
    }
    internal static void SetText(TextBlock textBlock, string text)
    {
        textBlock.Text = text;
    }
    internal static void SetVisibility(UIElement element, Visibility value)
    {
        element.Visibility = value;
    }
    internal static double GetEditorExtent(TextEditor editor)
    {
        // ExtentHeight is the laid-out height of all the content; FlushInput treats 0 as an editor
        // with nothing to clear.
        return editor.ExtentHeight;
    }
    internal static void ClearEditor(TextEditor editor)
    {
        editor.Clear();
    }
    internal static void AppendEditorText(TextEditor editor, string text)
    {
        editor.AppendText(text);
    }
    internal static void ScrollEditorToEnd(TextEditor editor)
    {
        editor.ScrollToEnd();
    }
    internal static StringBuilder ClearBuilder(StringBuilder builder)
    {
        return builder.Clear();
    }
    internal static void WaitDelay(int milliseconds)
    {
        // Blocks the calling thread. On the UI thread, it would freeze the window for the whole
        // delay.
        Thread.Sleep(milliseconds);
    }
    internal static void AddClickHandler(System.Windows.Controls.Primitives.ButtonBase button, RoutedEventHandler handler)
    {
        button.Click += handler;
    }
    internal static StreamWriter CreateTextWriter(string path)
    {
        // Creates or overwrites the file at path and writes UTF-8 with no byte order mark.
        return new StreamWriter(path);
    }
    internal static string GetFileName(FileDialog dialog)
    {
        return dialog.FileName;
    }
    internal static int Min(int first, int second)
    {
        return Math.Min(first, second);
    }
    internal static void Sleep(int milliseconds)
    {
        Thread.Sleep(milliseconds);
    }
    internal static void DisposeWriter(IDisposable writer)
    {
        writer.Dispose();
    }
    internal static Encoding GetEncoding()
    {
        // Both encoding getters return UTF-8. GetBytes never adds a byte order mark, so "A" yields
        // the single byte 65.
        return Encoding.UTF8;
    }
    internal static Encoding GetTextEncoding()
    {
        return Encoding.UTF8;
    }
    internal static byte[] GetBytes(Encoding encoding, string text)
    {
        return encoding.GetBytes(text);
    }
    internal static string GetString(Encoding encoding, byte[] bytes)
    {
        return encoding.GetString(bytes);
    }
    internal static string ReplaceText(string text, string oldValue, string newValue)
    {
        return text.Replace(oldValue, newValue);
    }
    internal static uint ToUInt32(byte[] value, int startIndex)
    {
        // Reads four bytes from startIndex in the machine's byte order, which is little-endian on
        // x86 and x64: bytes 1,0,0,0 give 1. At least four bytes must remain from startIndex.
        return BitConverter.ToUInt32(value, startIndex);
    }
    internal static ushort ToUInt16(byte[] value, int startIndex)
    {
        // Reads two bytes the same way: 0x34 then 0x12 give 0x1234.
        return BitConverter.ToUInt16(value, startIndex);
    }
    internal static bool ToBoolean(byte[] value, int startIndex)
    {
        // Reads only the byte at startIndex; any non-zero value gives true.
        return BitConverter.ToBoolean(value, startIndex);
    }
    internal static byte[] ToByteArray(ushort value)
    {
        // Produces two bytes in machine order, the inverse of ToUInt16.
        return BitConverter.GetBytes(value);
    }
    internal static bool? GetIsChecked(System.Windows.Controls.Primitives.ToggleButton button)
    {
        // Nullable because a three-state toggle can be indeterminate, so callers compare with ==
        // true.
        return button.IsChecked;
    }
    internal static void SetIsChecked(System.Windows.Controls.Primitives.ToggleButton button, bool? value)
    {
        button.IsChecked = value;
    }
    internal static void SetDisplayMemberPath(ItemsControl control, string path)
    {
        control.DisplayMemberPath = path;
    }
    internal static void SetSelectedValuePath(System.Windows.Controls.Primitives.Selector selector, string path)
    {
        selector.SelectedValuePath = path;
    }
    internal static void SetSelectedValue(System.Windows.Controls.Primitives.Selector selector, object value)
    {
        selector.SelectedValue = value;
    }
    internal static void CopyToPointer(byte[] source, int startIndex, IntPtr destination, int length)
    {
        // Copies length bytes from source into unmanaged memory. The source range is
        // bounds-checked, but the destination must already have room for length bytes.
        Marshal.Copy(source, startIndex, destination, length);
    }
    internal static void ResetStopwatch(Stopwatch stopwatch)
    {
        // Stops the stopwatch and zeroes its elapsed time; it stays stopped until StartStopwatch
        // is called.
        stopwatch.Reset();
    }
    internal static void StartStopwatch(Stopwatch stopwatch)
    {
        stopwatch.Start();
    }
    internal static void StopStopwatch(Stopwatch stopwatch)
    {
        stopwatch.Stop();
    }
    internal static TimeSpan GetElapsed(Stopwatch stopwatch)
    {
        return stopwatch.Elapsed;
    }
    /// <summary>
    /// The boot parameter's first byte is a flag, read as the four flag parameters are; the bus
    /// toggle follows it.
    /// </summary>
    private void ApplyBootParam(byte[] value)
    {
        // Reads only value[0]: any non-zero byte sets CANStatus to true, later bytes are ignored,
        // and an empty array throws.
        State.CANStatus = ToBoolean(value, 0);
    }
    internal static string GetDocumentsPath()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }
    internal static IList GetAddedItems(SelectionChangedEventArgs args)
    {
        // Holds only the items this change selected, so it is empty when the change only removed
        // items.
        return args.AddedItems;
    }
    internal static int GetCount(ICollection collection)
    {
        return collection.Count;
    }
    internal static object GetSelectedValue(System.Windows.Controls.Primitives.Selector selector)
    {
        return selector.SelectedValue;
    }
    internal static byte[] ToByteArray(uint value)
    {
        // Produces four bytes in machine order, the inverse of ToUInt32.
        return BitConverter.GetBytes(value);
    }
}
#pragma warning restore CS1591
