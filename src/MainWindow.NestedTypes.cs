/*
 * Nested helper classes of MainWindow, each holding an Owner reference plus captured values and
 * exposing one method that acts on the window's state or controls. FirmwareUpgradeJob applies
 * fetched version and ad data, and UsbEventContext reacts to device events by closing the matching
 * device and refreshing the list. The CycleSendContext, StatusTextContext and ProgressContext
 * classes push stored values into controls. CallForwarders.SaveFile writes the log editor's text
 * to a file in chunks. Its DocumentState and SelectedTextState objects are read on the dispatcher
 * and share a StartLine cursor that the loop advances.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MadWizard.WinUSBNet;
using Microsoft.Win32;

public partial class MainWindow : Window
{
	/// <summary>
	/// Owner and Info must both be set before ApplyInfo runs, since every step reads through them.
	/// </summary>
	private sealed class FirmwareUpgradeJob
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ApplyInfo()
		{
			// The upgrade versions are stored first because the checks below read them back from
			// State rather than from Info.
			this.Owner.State.FirmVersionUpgrade = this.Info.firmversion;
			this.Owner.State.SoftVersionUpgrade = this.Info.softversion;
			// A software notice needs the upgrade to be newer than both the installed version and
			// the version stored as not-to-notice.
			bool softNotice = Lengths.IsNewerVersion(this.Owner.State.SoftVersion, this.Owner.State.SoftVersionUpgrade) && Lengths.IsNewerVersion(this.Owner.State.SoftVersionNotNotice, this.Owner.State.SoftVersionUpgrade);
			if (softNotice)
			{
				this.Owner.ShowAboutWindow(null, null);
			}
			// The firmware check adds one condition: the current firmware version must not be
			// empty. A null version still passes, because null != "" is true.
			bool firmNotice = MainWindow.FirmwareUpgradeJob.IsNotEqual(this.Owner.State.FirmVersion, "") && Lengths.IsNewerVersion(this.Owner.State.FirmVersion, this.Owner.State.FirmVersionUpgrade) && Lengths.IsNewerVersion(this.Owner.State.FirmVersionNotNotice, this.Owner.State.FirmVersionUpgrade);
			if (firmNotice)
			{
				this.Owner.ShowAboutWindow(null, null);
			}
			bool adAllow = false;
			if (MainWindow.FirmwareUpgradeJob.IsNotEqual(this.Info.adimages, ""))
			{
				// Images and links are paired by index. For "a.png,,b.png" with links "x", a.png
				// gets link x, the empty entry is skipped, and b.png gets "".
				string[] imgNames = MainWindow.FirmwareUpgradeJob.SplitText(this.Info.adimages, new char[]
				{
					','
				});
				string[] adLinks = MainWindow.FirmwareUpgradeJob.SplitText(this.Info.adlinks, new char[]
				{
					','
				});
				int i = 0;
				while (i < imgNames.Length)
				{
					string imgName = imgNames[i];
					if (MainWindow.FirmwareUpgradeJob.IsNotEqual(imgName, ""))
					{
						try
						{
							// The name is appended directly to the prefix from Module.ei with no
							// separator added, so the prefix must already end where the file name
							// begins.
							string imgpath = MainWindow.FirmwareUpgradeJob.ConcatText(Module.ei<string>(-1049276958), imgName);
							string adLink = "";
							if (i < adLinks.Length)
							{
								adLink = adLinks[i];
							}
							// If adding one slide throws, that slide is skipped and adAllow is
							// left as it was, so the remaining images are still tried.
							this.Owner.AdSlideshow.AddSlide(imgpath, adLink);
							adAllow = true;
						}
						catch (Exception)
						{
						}
					}
					i++;
				}
			}
			// The frame is sized only if at least one image was added and Start() returns true.
			bool adWatchEnabled = adAllow && this.Owner.AdSlideshow.Start();
			if (adWatchEnabled)
			{
				// The width and height come straight from Info and are applied only to a slideshow
				// that actually started.
				MainWindow.FirmwareUpgradeJob.SetFrameHeight(this.Owner.AdSlideshow, this.Info.adheight);
				MainWindow.FirmwareUpgradeJob.SetFrameWidth(this.Owner.AdSlideshow, this.Info.adwidth);
			}
		}

		internal static bool IsNotEqual(string left, string right)
		{
			return left != right;
		}

		internal static string[] SplitText(string text, char[] separators)
		{
			return text.Split(separators);
		}

		internal static string ConcatText(string first, string second)
		{
			return first + second;
		}

		internal static void SetFrameHeight(FrameworkElement element, double value)
		{
			element.Height = value;
		}

		internal static void SetFrameWidth(FrameworkElement element, double value)
		{
			element.Width = value;
		}

		public MainWindow Owner;

		public publicType.HttpSoftInfoRows Info;
	}

	private sealed class UsbEventContext
	{
		internal void HandleEvent()
		{
			// A removal closes the open device only when its path matches the removed path,
			// compared after upper-casing both strings.
			if (this.UsbEvent.Type == USBEventType.DeviceRemoval)
			{
				if (MainWindow.UsbEventContext.StringsEqual(MainWindow.UsbEventContext.ToUpperText(this.Owner.State.DevicePath), MainWindow.UsbEventContext.ToUpperText(this.UsbEvent.DevicePath)))
				{
					this.Owner.CloseDevice();
				}
			}
			// Every event type reaches this line, including arrivals. The thread blocks for 200 ms
			// before the device list is rebuilt.
			MainWindow.UsbEventContext.Delay(200);
			this.Owner.RefreshDeviceList();
		}

		internal static string ToUpperText(string text)
		{
			return text.ToUpper();
		}

		internal static bool StringsEqual(string left, string right)
		{
			return string.Equals(left, right);
		}

		internal static void Delay(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}

		public USBEvent UsbEvent;

		public MainWindow Owner;
	}

	private sealed class CycleSendContext
	{
		internal void Start()
		{
			// Disables ContentGrid and resets progress to zero. The progress panel appears only when
			// Connected.
			MainWindow.CycleSendContext.SetEnabled(this.Owner.ContentGrid, false);
			MainWindow.CycleSendContext.SetProgressValue(this.Owner.SendProgress, 0.0);
			MainWindow.CycleSendContext.SetStatusText(this.Owner.StatusText, "正在执行OTA升级...");
			if (this.Connected)
			{
				MainWindow.CycleSendContext.SetVisibility(this.Owner.ProgressPanel, Visibility.Visible);
			}
		}

		internal static void SetEnabled(UIElement element, bool value)
		{
			element.IsEnabled = value;
		}

		internal static void SetProgressValue(RangeBase range, double value)
		{
			range.Value = value;
		}

		internal static void SetStatusText(TextBlock textBlock, string text)
		{
			textBlock.Text = text;
		}

		internal static void SetVisibility(UIElement element, Visibility value)
		{
			element.Visibility = value;
		}

		public MainWindow Owner;

		public bool Connected;
	}

	/// <summary>
	/// Holds the text to show until Apply writes it into Owner.StatusText.
	/// </summary>
	private sealed class StatusTextContext
	{
		internal void Apply()
		{
			MainWindow.StatusTextContext.SetTextBlock(this.Owner.StatusText, this.Text);
		}

		internal static void SetTextBlock(TextBlock textBlock, string text)
		{
			textBlock.Text = text;
		}

		public MainWindow Owner;

		public string Text;
	}

	/// <summary>
	/// Holds a progress value until Apply writes it into Owner.SendProgress.
	/// </summary>
	private sealed class ProgressContext
	{
		internal void Apply()
		{
			MainWindow.ProgressContext.SetRangeValue(this.Owner.SendProgress, this.Progress);
		}

		internal static void SetRangeValue(RangeBase range, double value)
		{
			range.Value = value;
		}

		public MainWindow Owner;

		public double Progress;
	}

	private sealed class BulkWriteJob
	{
		internal void Play()
		{
			// The animation runs only when a progress controller exists, and Path is passed as its
			// first argument.
			if (this.Owner.progressController != null)
			{
				this.Owner.progressController.PlayLabelAnimation(this.Path, 2000u, 2u, 0u, false, "");
			}
		}

		public MainWindow Owner;

		public string Path;
	}

	public enum SendResult
	{
		RetNone,
		RetOK,
		RetNotOpen,
		RetDisconnect,
		RetBusy,
		RetWaiting,
		RetTimeout
	}

	/// <summary>
	/// One instance is shared by every chunk of a save. StartLine is the cursor, advanced to each
	/// chunk's EndLine.
	/// </summary>
	private sealed class DocumentState
	{
		internal void LoadDocumentInfo()
		{
			// Called through InvokeOnDispatcher, so the editor document and its line count are
			// read on the dispatcher's thread.
			this.Document = GetDocument(this.job.Owner.LogEditor);
			this.LineCount = this.Document.LineCount;
		}

		public MainWindow.CallForwarders job;

		public ICSharpCode.AvalonEdit.Document.TextDocument Document;

		public int LineCount;

		public int StartLine;
	}

	private sealed class SelectedTextState
	{
		internal void ReadText()
		{
			// Reads the lines from the shared StartLine up to this chunk's EndLine.
			this.SelectedText = this.state.job.Owner.GetDocumentText(this.state.Document, this.state.StartLine, this.EndLine);
		}

		public MainWindow.DocumentState state;

		public int EndLine;

		public string SelectedText;
	}

	private sealed partial class CallForwarders
	{
		/// <summary>
		/// If the writer cannot be created, the view is refreshed, a message is shown and nothing
		/// is written. An empty document skips the loop, and the empty file is then closed and
		/// reported.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SaveFile()
		{
			MainWindow.DocumentState fileData = new MainWindow.DocumentState();
			fileData.job = this;
			StreamWriter streamWriter;
			try
			{
				streamWriter = CreateTextWriter(GetFileName(this.SaveDialog));
			}
			catch
			{
				this.Owner.RefreshView();
				this.Owner.ShowMessage(Module.eg<string>(567457906));
				return;
			}
			fileData.Document = null;
			fileData.LineCount = 0;
			InvokeOnDispatcher(GetDispatcher(this.Owner), new Action(fileData.LoadDocumentInfo));
			fileData.StartLine = 0;
			// Taskbar progress is shown only for more than 500000 lines. For 1200000 lines and
			// maxLogLength 500000, the chunk ends are 500000, 1000000 and 1200000, reported as
			// about 41.7, 83.3 and 100 percent.
			bool showProgress = fileData.LineCount > 500000;
			this.Owner.ShowTaskbarProgress(showProgress);
			if (showProgress)
			{
				this.Owner.ShowStatusText(Module.ei<string>(869045888));
			}
			while (fileData.StartLine < fileData.LineCount)
			{
				MainWindow.SelectedTextState chunk = new MainWindow.SelectedTextState();
				chunk.state = fileData;
				// Min keeps the last chunk from passing LineCount. maxLogLength must be positive,
				// or StartLine never advances.
				chunk.EndLine = Min(chunk.state.StartLine + this.Owner.maxLogLength, chunk.state.LineCount);
				chunk.SelectedText = "";
				InvokeOnDispatcher(GetDispatcher(this.Owner), new Action(chunk.ReadText));
				try
				{
					WriteText(streamWriter, chunk.SelectedText);
					FlushWriter(streamWriter);
				}
				catch
				{
					// When a write fails, disposal is attempted and any error from it is ignored,
					// so the failure message is still shown.
					try
					{
						DisposeWriter(streamWriter);
					}
					catch
					{
					}
					this.Owner.RefreshView();
					this.Owner.ShowMessage(Module.eg<string>(567457906));
					return;
				}
				chunk.state.StartLine = chunk.EndLine;
				if (showProgress)
				{
					this.Owner.UpdateProgress((double)chunk.state.StartLine / chunk.state.LineCount * 100.0);
				}
				// Each chunk adds a 10 ms pause to the save.
				Sleep(10);
			}
			try
			{
				CloseWriter(streamWriter);
				DisposeWriter(streamWriter);
			}
			catch
			{
				this.Owner.RefreshView();
				this.Owner.ShowMessage(Module.eg<string>(567457906));
				return;
			}
			this.Owner.RefreshView();
			this.Owner.ShowMessage(Module.eg<string>(-1617557473));
		}
	}
}

public enum UsbEndpoint
{
	none,
	UsbEp2,
	UsbEp3
}
