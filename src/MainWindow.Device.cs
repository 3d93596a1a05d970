/*
 * Handles the device side of the main window: it finds and opens matching WinUSB devices, starts
 * and aborts reads on two endpoints, saves packet groups and settings, and reports usage. Log text
 * from other threads goes into shared StringBuilders under their own locks, and UpdateCounters
 * later flushes it on the UI thread. Every UI change made off the UI thread goes through
 * Dispatcher.Invoke, which blocks the caller until the UI thread has run it. Most steps swallow
 * their exceptions, so one failure does not stop the steps after it.
 */
using MadWizard.WinUSBNet;
using System;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using ICSharpCode.AvalonEdit.Document;
using publicType;

/// <summary>
/// MainWindow.xaml 的交互逻辑
/// </summary>
public partial class MainWindow : Window
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void LoadSoftInfo()
	{
		// If deserializing throws, info keeps the empty default object, which then fails the code
		// check. If it returns null, the null check catches it.
		string text = Telemetry.Read(Module.ej<string>(1436108544), "");
		HttpSoftInfo info = new HttpSoftInfo();
		try
		{
			info = JsonConvert.DeserializeObject<HttpSoftInfo>(text);
		}
		catch
		{
		}
		// The message is shown only when the response code is 1, there is exactly one row, and
		// that row's title matches the expected string.
		if (info != null && info.code == 1 && info.data.rows.Count == 1)
		{
			var row = info.data.rows[0];
			string title = row.title;
			if (title == Module.ek<string>(2108551822))
			{
				Dispatcher.Invoke(new System.Action(delegate
				{
					MsgBox.Show(row, MsgBoxBtnMode.Yes);
				}));
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ReportUsage()
	{
		string key = Module.ek<string>(-566957300);
		bool flag = false;
		HttpSoftUseDef httpSoftUseDef = new HttpSoftUseDef();
		httpSoftUseDef.title = Module.eg<string>(-180978950);
		httpSoftUseDef.actived = Module.eg<string>(1632991432);
		httpSoftUseDef.softversion = State.SoftVersion;
		httpSoftUseDef.firmversion = State.FirmVersionLast;
		TimeSpan timeSpan = DateTime.UtcNow - State.LastUpdateTime;
		// Hold time is the whole minutes since LastUpdateTime, clamped at zero. For example, 90.7
		// minutes becomes 90, and a negative span becomes 0.
		httpSoftUseDef.holdtim = (int)timeSpan.TotalMinutes >= 0 ? (int)timeSpan.TotalMinutes : 0;
		httpSoftUseDef.osversion = MainWindow.GetOsVersion();
		httpSoftUseDef.eventtrackjson = "";
		httpSoftUseDef.ut = State.UT;
		string keyValue = JsonConvert.SerializeObject(httpSoftUseDef);
		Telemetry.Write(key, keyValue, ref flag);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetOsVersion()
	{
		string text;
		try
		{
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(Module.eg<string>(-216598));
			text = "";
			using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = searcher.Get().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// Only the last object the query returns is kept, because each loop pass
					// overwrites text.
					text = ((ManagementObject)enumerator.Current)[Module.ek<string>(-1797487476)].ToString().Trim();
				}
			}
			// Keeps the 10 characters starting at index 10. A value shorter than 20 characters
			// throws here and ends in an empty result.
			text = text.Substring(10, 10);
		}
		catch (Exception)
		{
			text = string.Empty;
		}
		return text;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnWindowClosed(object sender, EventArgs e)
	{
		try
		{
			string contents = JsonConvert.SerializeObject(packetGroups);
			// The folder is an environment variable's value plus a fixed suffix, and it is created
			// if it is missing. FileMode.Create overwrites any earlier file.
			string text = Environment.GetEnvironmentVariable(Module.ej<string>(-865233437)) + Module.ei<string>(1896412820);
			string path = text + Module.ek<string>(1578633397);
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			FileStream fileStream = new FileStream(path, FileMode.Create);
			StreamWriter streamWriter = new StreamWriter(fileStream);
			streamWriter.Write(contents);
			streamWriter.Flush();
			streamWriter.Close();
			fileStream.Close();
		}
		catch
		{
		}
		// Settings are saved outside any try, unlike the save before it and the report after it.
		// Environment.Exit then ends the process even if other threads are still running.
		SettingsRegistry.SaveSettings(State);
		try
		{
			ReportUsage();
		}
		catch
		{
		}
		Environment.Exit(Environment.ExitCode);
	}

	private void SaveWindowState(object sender, CancelEventArgs e)
	{
		State.CANStatus = false;
		// RestoreBounds holds the normal-state size even while the window is maximized, so a
		// restored window gets its last normal dimensions back.
		State.WinWidth = RestoreBounds.Width;
		State.WinHeight = RestoreBounds.Height;
		if (this.WindowState == System.Windows.WindowState.Maximized)
		{
			State.IsMaxState = true;
		}
		else
		{
			State.IsMaxState = false;
		}
	}

	public void StartReading(UsbEndpoint ep)
	{
		// Endpoint value 0 starts nothing. Pipe 130 is 0x82 and pipe 131 is 0x83, the IN addresses
		// of endpoints 2 and 3.
		if (ep != 0)
		{
			if (ep == UsbEndpoint.UsbEp2)
			{
				try
				{
					usbDevice.Interfaces[0].Pipes[130].BeginRead(State.MediumDataBuffer, 0, State.MediumDataBuffer.Length, OnReadCompleted, null);
				}
				catch
				{
				}
			}
			else if (ep == UsbEndpoint.UsbEp3)
			{
				try
				{
					// Endpoint 3 reads into TxDataBuffer while connected and into RxDataBuffer
					// otherwise. The completion callback must read from the buffer that matches
					// the same connection state.
					if (State.IsConnected)
					{
						usbDevice.Interfaces[0].Pipes[131].BeginRead(State.TxDataBuffer, 0, State.TxDataBuffer.Length, OnInterruptCompleted, null);
					}
					else
					{
						usbDevice.Interfaces[0].Pipes[131].BeginRead(State.RxDataBuffer, 0, State.RxDataBuffer.Length, OnInterruptCompleted, null);
					}
				}
				catch
				{
				}
			}
		}
	}

	public void CancelTransfer(UsbEndpoint ep)
	{
		if (ep != 0)
		{
			if (ep == UsbEndpoint.UsbEp2)
			{
				try
				{
					// Abort cancels a pending BeginRead on that pipe. Exceptions are ignored, for
					// example when no device is open.
					usbDevice.Interfaces[0].Pipes[130].Abort();
				}
				catch
				{
				}
			}
			else if (ep == UsbEndpoint.UsbEp3)
			{
				try
				{
					usbDevice.Interfaces[0].Pipes[131].Abort();
				}
				catch
				{
				}
			}
		}
	}

	private void OnUsbEvent(object sender, USBEvent e)
	{
		UsbEventContext context = new UsbEventContext();
		context.UsbEvent = e;
		context.Owner = this;
		// HandleEvent runs synchronously on the UI thread, so the USB notification thread waits
		// until it finishes.
		Dispatcher.Invoke(new System.Action(context.HandleEvent));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RefreshDeviceList()
	{
		USBDeviceInfo[] devices = USBDevice.GetDevices(Module.eh<string>(342862460));
		deviceItems.Clear();
		foreach (USBDeviceInfo info in devices)
		{
			// Lists every device with PID 4 and VID 0xFFFF.
			if (info.PID == 4 && info.VID == ushort.MaxValue)
			{
				deviceItems.Add(new UsbDeviceName
				{
					Info = info
				});
			}
			// It also auto-opens the first of those devices while none is open. Once OpenStatus is
			// true, later matches are only listed. If opening fails, CloseDevice resets the state
			// so the next match is tried.
			if (!State.OpenStatus && info.PID == 4 && info.VID == ushort.MaxValue)
			{
				try
				{
					OpenDeviceInfo(info);
				}
				catch (Exception)
				{
					CloseDevice();
				}
			}
		}
	}

	private void OpenDeviceInfo(USBDeviceInfo deviceInfo)
	{
		// Unlike OpenDevice, this does not close a previous device first. It relies on the caller
		// having checked that OpenStatus is false.
		usbDevice = new USBDevice(deviceInfo);
		State.DevicePath = deviceInfo.DevicePath;
		State.DeviceID = GetBcdDevice(deviceInfo);
		State.OpenStatus = true;
		LoadDeviceParams();
	}

	private void OpenDevice(USBDevice device, USBDeviceInfo deviceInfo)
	{
		// The old handle is disposed and the parameter lists are reset before the new device takes
		// over.
		CloseDevice();
		usbDevice = device;
		State.DevicePath = device.Descriptor.PathName;
		State.DeviceID = GetBcdDevice(deviceInfo);
		State.OpenStatus = true;
		LoadDeviceParams();
	}

	private void CloseDevice()
	{
		if (usbDevice != null)
		{
			usbDevice.Dispose();
			usbDevice = null;
		}
		State.OpenStatus = false;
		State.IsCycleSendStart = false;
		// Also stops cyclic sending, since no device remains to send to.
		ResetParamLists();
	}

	private void Placeholder()
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnDeviceMenuClick(object sender, RoutedEventArgs e)
	{
		UsbDeviceName deviceData = (UsbDeviceName)(sender as MenuItem).DataContext;
		// The path comparison ignores case, so choosing the device that is already open only shows
		// a prompt.
		if (string.Equals(deviceData.Info.DevicePath.ToUpper(), State.DevicePath.ToUpper()))
		{
			ShowPrompt(Module.eg<string>(-861674873), Module.ei<string>(-1743923745));
			return;
		}
		USBDevice device = null;
		try
		{
			// The device is constructed before the current one is closed, so a failure leaves the
			// open device untouched.
			device = new USBDevice(deviceData.Info);
		}
		catch (Exception)
		{
			ShowPrompt(Module.eg<string>(-861674873), Module.ei<string>(1469925847));
			return;
		}
		if (device != null)
		{
			OpenDevice(device, deviceData.Info);
		}
	}

	private void OnFullClearClick(object sender, RoutedEventArgs e)
	{
	}

	private void ShowTaskbarProgress(bool flag)
	{
		Dispatcher.Invoke(new System.Action(delegate
		{
			if (flag)
			{
				base.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
			}
			else
			{
				base.TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
			}
		}));
	}

	private void RefreshView()
	{
		Dispatcher.Invoke(new System.Action(ResetView));
	}

	private void ShowStatusText(string value)
	{
		Dispatcher.Invoke(new System.Action(delegate
		{
			base.TaskbarItemInfo.Description = value;
		}));
	}

	private void UpdateProgress(double value)
	{
		Dispatcher.Invoke(new System.Action(delegate
		{
			base.TaskbarItemInfo.ProgressValue = value;
		}));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnSaveShortcut(object sender, KeyEventArgs e)
	{
		// Modifiers must be exactly Control, so Ctrl+Shift+S does not trigger a save.
		if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.S)
		{
			try
			{
				string value = JsonConvert.SerializeObject(packetGroups);
				// Writes packetGroups as JSON to a file name built the same way as the one saved
				// on window close.
				string text = Environment.GetEnvironmentVariable(Module.eh<string>(216105278)) + Module.eh<string>(1226752682);
				string path = text + Module.ek<string>(1578633397);
				if (!Directory.Exists(text))
				{
					Directory.CreateDirectory(text);
				}
				using FileStream fileStream = new FileStream(path, FileMode.Create);
				using StreamWriter streamWriter = new StreamWriter(fileStream);
				streamWriter.Write(value);
				streamWriter.Flush();
				streamWriter.Close();
				fileStream.Close();
				ShowMessage(Module.ek<string>(-2081620621));
			}
			catch
			{
				ShowMessage("Save fail!");
			}
			// The key is marked handled so it is not passed on.
			e.Handled = true;
		}
	}

	public void ShowMessage(string strMsg)
	{
		Dispatcher.Invoke(new System.Action(delegate
		{
			txconsole.Text = strMsg;
		}));
	}

	private void UpdateCounters(object state)
	{
		// Publishes the fast receive count, then flushes input and error text on the UI thread
		// only when there is something buffered.
		State.RxCnt = State.RxCntFast;
		if (inputBuffer.Length != 0)
		{
			Dispatcher.Invoke(new System.Action(FlushInput));
		}
		if (errLog.Length != 0)
		{
			Dispatcher.Invoke(new System.Action(FlushOutput));
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void LogRx(string str)
	{
		if (State.ShowLogTime)
		{
			DateTime now = DateTime.Now;
			// The timestamp is the formatted time, a separator, then the milliseconds with its own
			// format string.
			string strTime = now.ToString(Module.eh<string>(-1274290438)) + Module.eh<string>(-390400216) + now.Millisecond.ToString(Module.ej<string>(-1917719025)) + Module.eg<string>(-1958942709);
			object timeLock = inputLock;
			bool lockWasTaken = false;
			try
			{
				Monitor.Enter(timeLock, ref lockWasTaken);
				// The timestamp and the line are appended in two separate lock sections. The line
				// text goes to the input buffer, and also to the log buffer when RTLogSave is set.
				inputBuffer.Append(strTime);
			}
			finally
			{
				if (lockWasTaken)
				{
					Monitor.Exit(timeLock);
				}
			}
			if (State.RTLogSave)
			{
				timeLock = logLock;
				lockWasTaken = false;
				try
				{
					Monitor.Enter(timeLock, ref lockWasTaken);
					logBuffer.Append(strTime);
				}
				finally
				{
					if (lockWasTaken)
					{
						Monitor.Exit(timeLock);
					}
				}
			}
		}
		object textLock = inputLock;
		bool lockWasTaken2 = false;
		try
		{
			Monitor.Enter(textLock, ref lockWasTaken2);
			inputBuffer.Append(str + Module.ei<string>(2054442956));
		}
		finally
		{
			if (lockWasTaken2)
			{
				Monitor.Exit(textLock);
			}
		}
		if (State.RTLogSave)
		{
			textLock = logLock;
			lockWasTaken2 = false;
			try
			{
				Monitor.Enter(textLock, ref lockWasTaken2);
				logBuffer.Append(str + Module.eg<string>(-362716969));
			}
			finally
			{
				if (lockWasTaken2)
				{
					Monitor.Exit(textLock);
				}
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void LogError(string str)
	{
		// Errors are dropped entirely when ShowErrLog is off, including their timestamp.
		if (!State.ShowErrLog)
		{
			return;
		}
		if (State.ShowLogTime)
		{
			DateTime now = DateTime.Now;
			string strTime = now.ToString(Module.eh<string>(-1274290438)) + Module.ek<string>(862895939) + now.Millisecond.ToString(Module.ej<string>(-1917719025)) + Module.ei<string>(949078000);
			object timeLock = errLogLock;
			bool lockWasTaken = false;
			try
			{
				Monitor.Enter(timeLock, ref lockWasTaken);
				errLog.Append(strTime);
			}
			finally
			{
				if (lockWasTaken)
				{
					Monitor.Exit(timeLock);
				}
			}
		}
		object textLock = errLogLock;
		bool lockWasTaken2 = false;
		try
		{
			Monitor.Enter(textLock, ref lockWasTaken2);
			errLog.Append(str + Module.ek<string>(1703955569));
		}
		finally
		{
			if (lockWasTaken2)
			{
				Monitor.Exit(textLock);
			}
		}
	}

	private string GetDocumentText(TextDocument _cDoc, int ReadRow, int EndRow)
	{
		StringBuilder stringBuilder = new StringBuilder();
		try
		{
			for (int i = ReadRow; i < EndRow; i++)
			{
				DocumentLine lineByNumber = _cDoc.GetLineByNumber(i + 1);
				stringBuilder.AppendLine(_cDoc.GetText(lineByNumber.Offset, lineByNumber.Length));
			}
		}
		catch
		{
		}
		return stringBuilder.ToString();
	}
}
