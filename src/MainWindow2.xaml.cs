/*
 * Drives an about window that shows the running software version and decides whether to advertise
 * a newer release. It binds the hardware, boot and firmware labels to the shared State of the
 * MainWindow passed to the constructor. It also runs the device verification exchange through that
 * MainWindow's SendRequest, so that instance must have its State filled before this window loads.
 * Closing with the notice box ticked copies the offered versions into the NotNotice fields, and
 * closing always re-activates the owner.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using publicType;

public partial class MainWindow2 : System.Windows.Window
{
  private MainWindow mainWindow;

  public MainWindow2(
    MainWindow mainWindow,
    bool showNotice = false)
  {
    this.InitializeComponent();
    this.mainWindow = mainWindow;
    // The notice checkbox stays visible only when showNotice is true; otherwise it is hidden but
    // keeps its layout space.
    if (showNotice)
      return;
    MainWindow2.SetVisibility(this.NoticeCheckBox, Visibility.Hidden);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void OnLoaded(object sender, RoutedEventArgs e)
  {
    MainWindow2.SetContent(this.VersionLabel, this.mainWindow.State.SoftVersion);
    // The empty-string test runs first, so no version comparison happens when no upgrade is known.
    // The status text becomes a clickable link, with the indicator shown, only when
    // Lengths.IsNewerVersion also accepts the pair.
    if (MainWindow2.IsDifferent(this.mainWindow.State.SoftVersionUpgrade, "") && Lengths.IsNewerVersion(this.mainWindow.State.SoftVersion, this.mainWindow.State.SoftVersionUpgrade))
    {
      MainWindow2.SetVisibility(this.StatusEllipse, Visibility.Visible);
      MainWindow2.SetText(this.StatusText, MainWindow2.Concat("更新版本号：", this.mainWindow.State.SoftVersionUpgrade));
      MainWindow2.SetForeground(this.StatusText, MainWindow2.CreateBrush(Color.FromArgb(byte.MaxValue, 24, 68, 247)));
      MainWindow2.AddLeftButtonUp(this.StatusText, (source, args) =>
      {
        // A failure to launch the release page is swallowed, so a click never raises an error in
        // the window.
        try
        {
          MainWindow2.StartProcess("https://github.com/example-user/SOLVALIN/releases");
        }
        catch
        {
        }
      });
    }
    else
    {
      MainWindow2.SetVisibility(this.StatusEllipse, Visibility.Hidden);
      MainWindow2.SetText(this.StatusText, "软件下载");
      MainWindow2.SetForeground(this.StatusText, MainWindow2.CreateBrush(Color.FromArgb(byte.MaxValue, 0, 0, 0)));
    }
    // These elements take State as their DataContext, so their XAML bindings read the version
    // fields from it.
    MainWindow2.SetDataContext(this.HardVersionLabel, this.mainWindow.State);
    MainWindow2.SetDataContext(this.BootVersionLabel, this.mainWindow.State);
    MainWindow2.SetDataContext(this.FirmVersionLabel, this.mainWindow.State);
    MainWindow2.SetDataContext(this.UpgradeEllipse, this.mainWindow.State);
    MainWindow2.SetDataContext(this.UpgradeText, this.mainWindow.State);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void OnDownloadClick(object sender, MouseButtonEventArgs e)
  {
    try
    {
      MainWindow2.StartProcess("https://github.com/example-user/SOLVALIN/releases");
    }
    catch
    {
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void OnVerifyClick(object sender, RoutedEventArgs e)
  {
    DialogWindow dialog = new DialogWindow();
    MainWindow2.SetOwner(dialog, this);
    bool? result = MainWindow2.ShowDialog(dialog);
    if (result != true)
      return;
    // The payload is the UTF-8 bytes of the text followed by one byte 1. For this 9-character
    // ASCII text, that makes 10 bytes.
    byte[] data = MainWindow2.GetBytes(MainWindow2.GetUtf8Encoding(), "BINTRONIK").Concat<byte>(new byte[1]
    {
      (byte) 1
    }).ToArray<byte>();
    // Command 2 writes the payload with no reply object. Each step that does not return RetOK
    // shows a message and stops, so a later step runs only after the earlier ones succeed.
    if (this.mainWindow.SendRequest(null, device_id_enum.DEVICE_COMMON, (byte) 2, data, null) != MainWindow.SendResult.RetOK)
    {
      Lengths.ShowConfirm("验证提示", "写入 DNA 数据失败！", this);
      return;
    }
    HardParam param = new HardParam();
    // Command 1, sent with the text alone, fills param with the device's reply.
    if (this.mainWindow.SendRequest(param, device_id_enum.DEVICE_COMMON, (byte) 1, MainWindow2.GetBytes(MainWindow2.GetUtf8Encoding(), "BINTRONIK"), null) != MainWindow.SendResult.RetOK)
    {
      Lengths.ShowConfirm("验证提示", "读取 DNA 数据失败！", this);
      return;
    }
    // Byte 0 of the reply decides the check: any non-zero value passes.
    if (!MainWindow2.ToBoolean(param.ParamContent, 0))
    {
      Lengths.ShowConfirm("连接提示", "DNA仪器校验数据失败。", this);
      return;
    }
    // Command 3 carries no payload. The window closes only after this last step succeeds.
    if (this.mainWindow.SendRequest(null, device_id_enum.DEVICE_COMMON, (byte) 3, null, null) != MainWindow.SendResult.RetOK)
    {
      Lengths.ShowConfirm("校验提示", "DNA仪器连接异常，请重启连接或重新插拔仪器。", this);
      return;
    }
    MainWindow2.CloseWindow(this);
  }

  private void OnClosed(object sender, EventArgs e)
  {
    // Hands focus back to the owner, if one was set, once this window is gone.
    Window owner = MainWindow2.GetOwner(this);
    if (owner != null)
      MainWindow2.ActivateWindow(owner);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void OnUpgradeTextClick(object sender, MouseButtonEventArgs e)
  {
    // The link acts only when State reports that a newer firmware is available; otherwise the
    // click does nothing.
    if (this.mainWindow.State.FirmNewVersionShow)
    {
      try
      {
        MainWindow2.StartProcess("https://github.com/example-user/SOLVALIN/releases");
      }
      catch
      {
      }
    }
  }

  private void OnClosing(object sender, CancelEventArgs e)
  {
    // Unticked or indeterminate leaves the NotNotice fields as they were.
    if (MainWindow2.GetIsChecked(this.NoticeCheckBox) == true)
    {
      this.mainWindow.State.FirmVersionNotNotice = this.mainWindow.State.FirmVersionUpgrade;
      this.mainWindow.State.SoftVersionNotNotice = this.mainWindow.State.SoftVersionUpgrade;
    }
  }

  internal static void SetVisibility(UIElement element, Visibility visibility) => element.Visibility = visibility;

  internal static void SetContent(ContentControl control, object content) => control.Content = content;

  internal static bool IsDifferent(string left, string right) => left != right;

  internal static string Concat(string left, string right) => left + right;

  internal static void SetText(TextBlock textBlock, string text) => textBlock.Text = text;

  internal static SolidColorBrush CreateBrush(Color color) => new SolidColorBrush(color);

  internal static void SetForeground(TextBlock textBlock, Brush brush) => textBlock.Foreground = brush;

  internal static void AddLeftButtonUp(
    UIElement element,
    MouseButtonEventHandler handler)
  {
    element.MouseLeftButtonUp += handler;
  }

  internal static void SetDataContext(FrameworkElement element, object dataContext) => element.DataContext = dataContext;

  internal static Process StartProcess(string fileName) => Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });

  internal static void SetOwner(Window window, Window owner) => window.Owner = owner;

  internal static bool? ShowDialog(Window window) => window.ShowDialog();

  internal static Encoding GetUtf8Encoding() => Encoding.UTF8;

  internal static byte[] GetBytes(Encoding encoding, string text) => encoding.GetBytes(text);

  internal static bool ToBoolean(byte[] value, int startIndex) => BitConverter.ToBoolean(value, startIndex);

  internal static void CloseWindow(Window window) => window.Close();

  internal static Window GetOwner(Window window) => window.Owner;

  internal static bool ActivateWindow(Window window) => window.Activate();

  internal static bool? GetIsChecked(ToggleButton button) => button.IsChecked;

  internal static Uri CreateUri(string uriString, UriKind kind) => new Uri(uriString, kind);

  internal static void LoadComponent(object component, Uri resourceLocator) => Application.LoadComponent(component, resourceLocator);

  internal static void AddLoaded(
    FrameworkElement element,
    RoutedEventHandler handler)
  {
    element.Loaded += handler;
  }

  internal static void AddClosed(Window window, EventHandler handler) => window.Closed += handler;

  internal static void AddClosing(Window window, CancelEventHandler handler) => window.Closing += handler;

  internal static void AddClick(ButtonBase button, RoutedEventHandler handler) => button.Click += handler;
}
