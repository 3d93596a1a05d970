using ICSharpCode.AvalonEdit;

using ICSharpCode.AvalonEdit.CodeCompletion;

using System;



using System.ComponentModel;

using System.Runtime.CompilerServices;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;

using System.Windows.Markup;


#pragma warning disable 1591

/// <summary>

///     MainWindow

/// </summary>

public partial class MainWindow : Window, IComponentConnector, IStyleConnector

{
    #pragma warning restore 1591

    /// <summary>
    /// These attributes make the debugger step over this method and hide it from code completion.
    /// Because the interface is implemented explicitly, Connect can only be called through an
    /// IComponentConnector reference, which is how the XAML loader reaches it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]

    void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        // The XAML loader calls this once for each connected element while the window's markup
        // loads, passing the element's id and the element itself. Fields are set in id order, so a
        // handler that fires during loading can find fields with higher ids still null. One
        // example is a SelectionChanged raised by an item that starts out selected. Each cast
        // throws InvalidCastException if the element's type in the markup no longer matches the
        // field it is stored in.
        switch (connectionId)
        {
        // Id 1 is the window itself. Closing runs SaveWindowState before Closed runs
        // ExportPacketGroups. Closing can still cancel through its CancelEventArgs, and in that
        // case Closed never fires and nothing is exported. PreviewKeyDown tunnels from the window
        // down, so OnSaveShortcut sees each key before the focused control does and can mark it
        // handled.
        case 1:
        {
            ((global::MainWindow)(target)).Closed += new global::System.EventHandler(this.ExportPacketGroups);

            ((global::MainWindow)(target)).PreviewKeyDown += new global::System.Windows.Input.KeyEventHandler(this.OnSaveShortcut);

            ((global::MainWindow)(target)).Loaded += new global::System.Windows.RoutedEventHandler(this.LoadPacketGroups);

            ((global::MainWindow)(target)).Closing += new global::System.ComponentModel.CancelEventHandler(this.SaveWindowState);
        }
        return;
        case 4:
        {
            this.RootGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 5:
        {
            this.MainGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 6:
        {
            this.MenuDeviceList = ((global::System.Windows.Controls.MenuItem)(target));
            return;
        }
        case 8:
        {
            this.MenuConnect = ((global::System.Windows.Controls.MenuItem)(target));
            return;
        }
        // These four top-level items share OnMenuMouseDown and OnModeMenuClick. PreviewMouseDown
        // reaches the item before it opens its submenu. MenuItem.Click bubbles, so OnModeMenuClick
        // also receives clicks from child items, with e.Source set to the item actually clicked.
        case 9:
        {
            this.MenuView = ((global::System.Windows.Controls.MenuItem)(target));
            ((global::System.Windows.Controls.MenuItem)(target)).PreviewMouseDown += new global::System.Windows.Input.MouseButtonEventHandler(this.OnMenuMouseDown);

            ((global::System.Windows.Controls.MenuItem)(target)).Click += new global::System.Windows.RoutedEventHandler(this.OnModeMenuClick);
        }
        return;
        case 10:
        {
            this.MenuTools = ((global::System.Windows.Controls.MenuItem)(target));
            ((global::System.Windows.Controls.MenuItem)(target)).PreviewMouseDown += new global::System.Windows.Input.MouseButtonEventHandler(this.OnMenuMouseDown);

            ((global::System.Windows.Controls.MenuItem)(target)).Click += new global::System.Windows.RoutedEventHandler(this.OnModeMenuClick);
        }
        return;
        case 11:
        {
            this.MenuLanguage = ((global::System.Windows.Controls.MenuItem)(target));
            ((global::System.Windows.Controls.MenuItem)(target)).PreviewMouseDown += new global::System.Windows.Input.MouseButtonEventHandler(this.OnMenuMouseDown);

            ((global::System.Windows.Controls.MenuItem)(target)).Click += new global::System.Windows.RoutedEventHandler(this.OnModeMenuClick);
        }
        return;
        case 12:
        {
            this.MenuHelp = ((global::System.Windows.Controls.MenuItem)(target));
            ((global::System.Windows.Controls.MenuItem)(target)).PreviewMouseDown += new global::System.Windows.Input.MouseButtonEventHandler(this.OnMenuMouseDown);

            ((global::System.Windows.Controls.MenuItem)(target)).Click += new global::System.Windows.RoutedEventHandler(this.OnModeMenuClick);
        }
        return;
        case 13:
        {
            this.MenuAbout = ((global::System.Windows.Controls.MenuItem)(target));
            return;
        }
        case 14:
        {
            this.MenuExit = ((global::System.Windows.Controls.MenuItem)(target));
            return;
        }
        case 15:
        {
            this.MenuSave = ((global::System.Windows.Controls.MenuItem)(target));
            ((global::System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnHelpClicked);
        }
        return;
        case 16:
        {
            this.MenuLoad = ((global::System.Windows.Controls.MenuItem)(target));
            ((global::System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.CloseOtherWindows);
        }
        return;
        case 17:
        {
            this.MenuClear = ((global::System.Windows.Controls.MenuItem)(target));
            ((global::System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnIdle);
        }
        return;
        case 18:
        {
            this.MenuCopy = ((global::System.Windows.Controls.MenuItem)(target));
            ((global::System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnStatusClick);
        }
        return;
        case 19:
        {
            this.MenuPaste = ((global::System.Windows.Controls.MenuItem)(target));
            ((global::System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnPacketSelected);
        }
        return;
        case 20:
        {
            this.MenuSettings = ((global::System.Windows.Controls.MenuItem)(target));
            ((global::System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.OnLogSelected);
        }
        return;
        case 21:
        {
            this.ToolbarGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 22:
        {
            this.LogoImage = ((global::System.Windows.Controls.Image)(target));
            return;
        }
        case 23:
        {
            this.StartButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnConnectDeviceClick);
        }
        return;
        case 24:
        {
            this.AddressTextBox = ((global::System.Windows.Controls.TextBox)(target));
            return;
        }
        case 25:
        {
            this.OptionsPanel = ((global::System.Windows.Controls.StackPanel)(target));
            return;
        }
        // ModeComboBox, SecondaryComboBox and ChannelComboBox all raise OnDeviceSelectionChanged,
        // so the handler must use the sender to tell which box changed. SelectionChanged also
        // fires when a selection is set from code or while the window loads, not only when the
        // user picks.
        case 26:
        {
            this.ModeComboBox = ((global::System.Windows.Controls.ComboBox)(target));
            ((global::System.Windows.Controls.ComboBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnDeviceSelectionChanged);
        }
        return;
        case 27:
        {
            this.IdTextBox = ((global::System.Windows.Controls.TextBox)(target));
            return;
        }
        case 28:
        {
            this.ApplyButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.WriteCustomCanConfig);
        }
        return;
        case 29:
        {
            this.SecondaryComboBox = ((global::System.Windows.Controls.ComboBox)(target));
            ((global::System.Windows.Controls.ComboBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnDeviceSelectionChanged);
        }
        return;
        case 30:
        {
            this.TimeoutTextBox = ((global::System.Windows.Controls.TextBox)(target));
            return;
        }
        case 31:
        {
            this.ResetButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSendClick2);
        }
        return;
        case 32:
        {
            this.ChannelComboBox = ((global::System.Windows.Controls.ComboBox)(target));
            ((global::System.Windows.Controls.ComboBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnDeviceSelectionChanged);
        }
        return;
        // These four boxes share OnSetFlagsClick, which has to tell them apart by sender. Click
        // fires only for user input, so setting IsChecked from code does not reach that handler.
        case 33:
        {
            this.AutoScrollCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            ((global::System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetFlagsClick);
        }
        return;
        case 34:
        {
            this.ShowTimestampCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            ((global::System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetFlagsClick);
        }
        return;
        case 35:
        {
            this.FilterCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            ((global::System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetFlagsClick);
        }
        return;
        case 36:
        {
            this.EchoCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            ((global::System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSetFlagsClick);
        }
        return;
        // On a user click, ToggleButton raises Checked or Unchecked first and Click after. So
        // OnStartLoopbackClick or OnResetCanClick runs before OnSaveConfigClick. Setting IsChecked
        // from code raises only Checked or Unchecked, never Click, so OnSaveConfigClick does not
        // run then.
        case 37:
        {
            this.LoopBackCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            ((global::System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.OnStartLoopbackClick);

            ((global::System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.OnResetCanClick);

            ((global::System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSaveConfigClick);
        }
        return;
        case 38:
        {
            this.FrameViewModelInstance = ((global::SlideshowControl)(target));
            return;
        }
        case 39:
        {
            this.RootGrid2 = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 40:
        {
            this.ColumnGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 41:
        {
            this.LogGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 42:
        {
            this.SideGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 43:
        {
            this.SendButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnClearAllClick);
        }
        return;
        case 44:
        {
            this.ClearButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnSaveLogClick);
        }
        return;
        case 45:
        {
            this.SaveButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnToggleLogClick);
        }
        return;
        case 46:
        {
            this.LoadButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnWindowLoaded);
        }
        return;
        // This ScrollViewer keeps no field. PreviewMouseWheel reaches it before any element inside
        // it, so OnScrollViewerMouseWheel sees each wheel turn before a descendant can consume it.
        case 47:
        {
            ((global::System.Windows.Controls.ScrollViewer)(target)).PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.OnScrollViewerMouseWheel);
        }
        return;
        case 48:
        {
            this.SendPanel = ((global::System.Windows.Controls.StackPanel)(target));
            return;
        }
        // Checked and Unchecked fire whenever IsChecked changes, including from code or bindings,
        // so the layout handlers run on those changes too.
        case 49:
        {
            this.HexCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            ((global::System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.OnShowSplitLayoutClick);

            ((global::System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.OnHideSideColumnClick);
        }
        return;
        case 50:
        {
            this.InputEditor = ((global::ICSharpCode.AvalonEdit.TextEditor)(target));
            return;
        }
        case 51:
        {
            this.DisplayPanel = ((global::System.Windows.Controls.StackPanel)(target));
            return;
        }
        case 52:
        {
            this.HexToggle = ((global::System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
        }
        case 53:
        {
            this.AsciiToggle = ((global::System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
        }
        case 54:
        {
            this.DecimalToggle = ((global::System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
        }
        case 55:
        {
            this.BinaryToggle = ((global::System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
        }
        case 56:
        {
            this.PauseToggle = ((global::System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
        }
        // Like HexCheckBox, any change to IsChecked, not only a click, runs OnExpandTopClick or
        // OnCollapseBottomClick.
        case 57:
        {
            this.WrapToggle = ((global::System.Windows.Controls.Primitives.ToggleButton)(target));
            ((global::System.Windows.Controls.Primitives.ToggleButton)(target)).Checked += new System.Windows.RoutedEventHandler(this.OnExpandTopClick);

            ((global::System.Windows.Controls.Primitives.ToggleButton)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.OnCollapseBottomClick);
        }
        return;
        case 58:
        {
            this.OutputEditor = ((global::ICSharpCode.AvalonEdit.TextEditor)(target));
            return;
        }
        case 59:
        {
            this.ReceivePanel = ((global::System.Windows.Controls.StackPanel)(target));
            return;
        }
        // This button keeps no field; only its Click handler is attached.
        case 60:
        {
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnClearTxClick);
        }
        return;
        case 61:
        {
            this.PanelSplitter = ((global::System.Windows.Controls.GridSplitter)(target));
            return;
        }
        case 62:
        {
            this.CommandGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 63:
        {
            this.CommandPanel = ((global::System.Windows.Controls.StackPanel)(target));
            return;
        }
        // SelectionChanged here also fires when the selection changes from code, so
        // OnGroupSelectionChanged can run while the group list is being filled or edited, not only
        // on a user pick.
        case 64:
        {
            this.CommandComboBox = ((global::System.Windows.Controls.ComboBox)(target));
            ((global::System.Windows.Controls.ComboBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnGroupSelectionChanged);
        }
        return;
        case 65:
        {
            this.AddCommandButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnAddGroupClick);
        }
        return;
        case 66:
        {
            this.RemoveCommandButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnEditGroupClick);
        }
        return;
        case 67:
        {
            this.MoveUpButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OpenGroupEditor);
        }
        return;
        case 68:
        {
            this.MoveDownButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnRemoveGroupClick);
        }
        return;
        case 69:
        {
            this.RunCommandButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnLoadGroupsClick);
        }
        return;
        case 70:
        {
            this.StopCommandButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnManageGroupsClick);
        }
        return;
        case 71:
        {
            this.TabBorder = ((global::System.Windows.Controls.Border)(target));
            return;
        }
        case 72:
        {
            this.MainTabControl = ((global::System.Windows.Controls.TabControl)(target));
            return;
        }
        case 73:
        {
            this.ConnectButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnStartClick);
        }
        return;
        case 74:
        {
            this.DisconnectButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.MoveInitPacketUp);
        }
        return;
        case 75:
        {
            this.RefreshButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.MoveInitPacketDown);
        }
        return;
        case 76:
        {
            this.ScanButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AddInitPacket);
        }
        return;
        case 77:
        {
            this.TestButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.DeleteInitPacket);
        }
        return;
        case 78:
        {
            this.ExportButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CopyInitPacket);
        }
        return;
        case 79:
        {
            this.ConnectionGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 80:
        {
            this.PacketGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 81:
        {
            this.FilterGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 82:
        {
            this.TimingGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 83:
        {
            this.DeviceGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 84:
        {
            this.ChannelGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 85:
        {
            this.StatusGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 86:
        {
            this.PipeGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 87:
        {
            this.BufferGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 88:
        {
            this.LogPanelGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 89:
        {
            this.ToolGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 90:
        {
            this.FooterGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 91:
        {
            this.InitSendListView = ((global::System.Windows.Controls.ListView)(target));
            return;
        }
        case 97:
        {
            this.InitButtonPanel = ((global::System.Windows.Controls.WrapPanel)(target));
            return;
        }
        // Checked and Unchecked fire for changes from code as well as clicks. Setting IsChecked
        // programmatically therefore also runs OnCycleStep or StopCycle.
        case 98:
        {
            this.AutoRefreshCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            ((global::System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.OnCycleStep);

            ((global::System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.StopCycle);
        }
        return;
        case 99:
        {
            this.InitToggle = ((global::System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
        }
        // Paste and other editing commands insert text without raising PreviewTextInput. The
        // PreviewExecuted handler is therefore the place where they can be inspected or stopped
        // before the TextBox runs them. PreviewKeyDown covers keys such as Space, which raise no
        // text input in a TextBox.
        case 100:
        {
            this.SearchTextBox = ((global::System.Windows.Controls.TextBox)(target));
            ((global::System.Windows.Controls.TextBox)(target)).AddHandler(System.Windows.Input.CommandManager.PreviewExecutedEvent, new System.Windows.Input.ExecutedRoutedEventHandler(this.OnCommandExecuted));

            ((global::System.Windows.Controls.TextBox)(target)).PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.OnPreviewNumericInput);

            ((global::System.Windows.Controls.TextBox)(target)).PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDownEntry);
        }
        return;
        case 101:
        {
            this.StatusTextBlock = ((global::System.Windows.Controls.TextBlock)(target));
            return;
        }
        case 102:
        {
            this.OpenButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.MoveCyclePacketUp);
        }
        return;
        case 103:
        {
            this.CloseButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.MoveCyclePacketDown);
        }
        return;
        case 104:
        {
            this.AddPacketButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AddCyclePacket);
        }
        return;
        case 105:
        {
            this.RemovePacketButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.DeleteCyclePacket);
        }
        return;
        case 106:
        {
            this.SortButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CopyCyclePacket);
        }
        return;
        case 107:
        {
            this.LeftGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 108:
        {
            this.RightGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 109:
        {
            this.TopGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 110:
        {
            this.BottomGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 111:
        {
            this.InfoGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 112:
        {
            this.ParamGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 113:
        {
            this.ParamRowGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 114:
        {
            this.DetailGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 115:
        {
            this.DetailRowGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 116:
        {
            this.SummaryGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 117:
        {
            this.SummaryRowGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 118:
        {
            this.PreviewGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 119:
        {
            this.CycleSendListView = ((global::System.Windows.Controls.ListView)(target));
            return;
        }
        case 125:
        {
            this.CycleButtonPanel = ((global::System.Windows.Controls.WrapPanel)(target));
            return;
        }
        // OnRecvHexListParse and OnNoOpClick run on every change to IsChecked, including changes
        // made from code.
        case 126:
        {
            this.HistoryCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            ((global::System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.OnRecvHexListParse);

            ((global::System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.OnNoOpClick);
        }
        return;
        case 127:
        {
            this.HistoryAddButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.MoveRecvPacketUp);
        }
        return;
        case 128:
        {
            this.HistoryRemoveButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.MoveRecvPacketDown);
        }
        return;
        case 129:
        {
            this.HistoryRunButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.AddRecvPacket);
        }
        return;
        case 130:
        {
            this.HistoryEditButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.DeleteRecvPacket);
        }
        return;
        case 131:
        {
            this.HistoryClearButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CopyRecvPacket);
        }
        return;
        case 132:
        {
            this.HistoryGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 133:
        {
            this.HistoryRowGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 134:
        {
            this.HistoryDetailGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 135:
        {
            this.HistoryFooterGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 136:
        {
            this.HistoryToolGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 137:
        {
            this.LogListView = ((global::System.Windows.Controls.ListView)(target));
            return;
        }
        case 141:
        {
            this.CycleOptionsGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 142:
        {
            this.LogBorder = ((global::System.Windows.Controls.Border)(target));
            return;
        }
        case 143:
        {
            this.LogLevelComboBox = ((global::System.Windows.Controls.ComboBox)(target));
            return;
        }
        case 144:
        {
            this.LogTimeCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            return;
        }
        case 145:
        {
            this.LogIdCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            return;
        }
        case 146:
        {
            this.LogFormatComboBox = ((global::System.Windows.Controls.ComboBox)(target));
            return;
        }
        // Same three input hooks as LogTagTextBox at id 149. Both use OnPasteExecuted,
        // OnPreviewTextInput and OnEnterKeyDown rather than the handlers on SearchTextBox.
        case 147:
        {
            this.LogFilterTextBox = ((global::System.Windows.Controls.TextBox)(target));
            ((global::System.Windows.Controls.TextBox)(target)).AddHandler(System.Windows.Input.CommandManager.PreviewExecutedEvent, new System.Windows.Input.ExecutedRoutedEventHandler(this.OnPasteExecuted));

            ((global::System.Windows.Controls.TextBox)(target)).PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.OnPreviewTextInput);

            ((global::System.Windows.Controls.TextBox)(target)).PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnEnterKeyDown);
        }
        return;
        case 148:
        {
            this.LogSourceComboBox = ((global::System.Windows.Controls.ComboBox)(target));
            return;
        }
        case 149:
        {
            this.LogTagTextBox = ((global::System.Windows.Controls.TextBox)(target));
            ((global::System.Windows.Controls.TextBox)(target)).AddHandler(System.Windows.Input.CommandManager.PreviewExecutedEvent, new System.Windows.Input.ExecutedRoutedEventHandler(this.OnPasteExecuted));

            ((global::System.Windows.Controls.TextBox)(target)).PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.OnPreviewTextInput);

            ((global::System.Windows.Controls.TextBox)(target)).PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnEnterKeyDown);
        }
        return;
        case 150:
        {
            this.LogApplyButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnStartClicked);
        }
        return;
        case 151:
        {
            this.ProgressGrid = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        // This box and the next keep no field, so handlers reach them only through the event
        // sender. LostFocus runs when the user leaves the box, after all the per-keystroke filters
        // have already run.
        case 152:
        {
            ((global::System.Windows.Controls.TextBox)(target)).PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.OnPreviewNumericInput);

            ((global::System.Windows.Controls.TextBox)(target)).LostFocus += new System.Windows.RoutedEventHandler(this.OnSpinBoxLostFocus);

            ((global::System.Windows.Controls.TextBox)(target)).PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDownEntry);

            ((global::System.Windows.Controls.TextBox)(target)).AddHandler(System.Windows.Input.CommandManager.PreviewExecutedEvent, new System.Windows.Input.ExecutedRoutedEventHandler(this.OnCommandExecuted));
        }
        return;
        // Same wiring as id 152, for a second box.
        case 153:
        {
            ((global::System.Windows.Controls.TextBox)(target)).PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(this.OnPreviewNumericInput);

            ((global::System.Windows.Controls.TextBox)(target)).LostFocus += new System.Windows.RoutedEventHandler(this.OnSpinBoxLostFocus);

            ((global::System.Windows.Controls.TextBox)(target)).PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDownEntry);

            ((global::System.Windows.Controls.TextBox)(target)).AddHandler(System.Windows.Input.CommandManager.PreviewExecutedEvent, new System.Windows.Input.ExecutedRoutedEventHandler(this.OnCommandExecuted));
        }
        return;
        // As with AutoRefreshCheckBox, setting IsChecked from code also runs OnCycleSendClick or
        // OnStopCycleClick.
        case 154:
        {
            this.ProgressCheckBox = ((global::System.Windows.Controls.CheckBox)(target));
            ((global::System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.OnCycleSendClick);

            ((global::System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.OnStopCycleClick);
        }
        return;
        case 155:
        {
            this.ProgressContainer = ((global::System.Windows.Controls.Grid)(target));
            return;
        }
        case 156:
        {
            this.progressController = ((global::LinkAnimationControl)(target));
            return;
        }
        case 157:
        {
            this.ProgressPanel = ((global::System.Windows.Controls.StackPanel)(target));
            return;
        }
        case 158:
        {
            this.SendProgress = ((global::System.Windows.Controls.ProgressBar)(target));
            return;
        }
        case 159:
        {
            this.StatusText = ((global::System.Windows.Controls.TextBlock)(target));
            return;
        }
        case 160:
        {
            this.TransferPercentLabel = ((global::System.Windows.Controls.TextBlock)(target));
            return;
        }
        // PreviewMouseDown tunnels to the button before the button handles the press, so
        // OnResetCountsMouseDown always runs first. If that handler marks the event handled, the
        // button is never pressed and Click is not raised. Otherwise Click follows, on release by
        // default.
        case 161:
        {
            this.CancelButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnResetRxCountClick);

            ((global::System.Windows.Controls.Button)(target)).PreviewMouseDown += new global::System.Windows.Input.MouseButtonEventHandler(this.OnResetCountsMouseDown);
        }
        return;
        // Shares OnResetCountsMouseDown with CancelButton, so that handler must use the sender to
        // know which button was pressed.
        case 162:
        {
            this.OkButton = ((global::System.Windows.Controls.Button)(target));
            ((global::System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnResetTxCountClick);

            ((global::System.Windows.Controls.Button)(target)).PreviewMouseDown += new global::System.Windows.Input.MouseButtonEventHandler(this.OnResetCountsMouseDown);
        }
        return;
        }
        // Every case returns, so this line runs only for an id that matches no case.
        this.contentLoaded = true;
    }
}
