/*
 * Edits the packet groups shown in the main window and starts sending them. Picking a group in the
 * combo box binds the init-send, cycle-send and receive list views to that group's own lists,
 * zeroes its unfixed hex fields and rebuilds its button panels. The add, copy, delete and move
 * handlers change the selected group's lists: the list views supply the item position, and
 * State.GroupSelectIndex picks the group. The send handlers run SendInitPackets on a new thread,
 * or start and stop the timer-driven cycle that CycleIndex and the State counters track between
 * calls.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using System.Threading;
using publicType;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit.Document;

public partial class MainWindow : Window
{
    /// <summary>
    /// A SelectedIndex of -1 means no group is chosen. In that case every view is unbound and the
    /// cycle controls are disabled, so nothing from the previous group stays on screen or can be
    /// edited.
    /// </summary>
    private void OnGroupSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if(GroupComboBox.SelectedIndex == -1)
        {
            ctrlTabCycleSend.IsEnabled = false;
            CycleOptionsGrid.IsEnabled = false;
            CycleSendListView.DataContext = null;

            // BuildControls fills these panels for one group, so they must be emptied here or the
            // previous group's buttons would stay visible.
            InitButtonPanel.Children.Clear();
            CycleButtonPanel.Children.Clear();

            //上层容器
            InitSendListView.DataContext = null;
            RecvListView.DataContext = null;
            ctrlTabCycleSend.DataContext = null;
        }
        else
        {
            ctrlTabCycleSend.IsEnabled = true;
            CycleOptionsGrid.IsEnabled = true;
            // The views are bound to the group's own collection objects, not copies, so the add,
            // delete and move handlers below show up in the views as soon as they change those
            // collections.
            CycleSendListView.DataContext = packetGroups[GroupComboBox.SelectedIndex].CycleSendList;
            InitSendListView.DataContext = packetGroups[GroupComboBox.SelectedIndex].InitSendList;
            RecvListView.DataContext = packetGroups[GroupComboBox.SelectedIndex].RecvHexList;

            //显示原有组右侧内容面板
            ctrlTabCycleSend.DataContext = packetGroups[GroupComboBox.SelectedIndex];

            // Each time a group is selected, every unfixed field gets a new array of the same
            // length filled with zeros, while fixed fields keep their bytes. For example, a 4-byte
            // unfixed field holding 01 02 03 04 becomes 00 00 00 00.
            foreach (PacketSendL1 singlePacket in packetGroups[GroupComboBox.SelectedIndex].InitSendList)
            {
                foreach (HexFieldContentL2 singleHexContent in singlePacket.hexFieldContent)
                {
                    // 将字节数组初始化为全零状态
                    if (singleHexContent.HexType == HexFieldRangeInHexDef.FIELD_UNFIXED)
                        singleHexContent.HexData = new byte[singleHexContent.HexData.Length];
                }
            }

            // Same reset as above, applied to the cycle-send packets so both send lists start from
            // zeroed unfixed data.
            foreach (PacketSendL1 singlePacket in packetGroups[GroupComboBox.SelectedIndex].CycleSendList)
            {
                foreach (HexFieldContentL2 singleHexContent in singlePacket.hexFieldContent)
                {
                    // 将字节数组初始化为全零状态
                    if (singleHexContent.HexType == HexFieldRangeInHexDef.FIELD_UNFIXED)
                        singleHexContent.HexData = new byte[singleHexContent.HexData.Length];
                }
            }

            //新增事件，控制面板切换需要解注册后进行， 不过直接push控制面挨个显示一样的效果。
            packetGroups[GroupComboBox.SelectedIndex].GroupControlCreateEvent -= BuildControls;
            // In C#, removing a handler that is not attached does nothing, so the -= then += pair
            // leaves BuildControls subscribed exactly once, however often this group is selected
            // again.
            packetGroups[GroupComboBox.SelectedIndex].GroupControlCreateEvent += BuildControls;
            // The direct calls build the cycle panel and then the init panel for the new group
            // right away, without waiting for the group to raise GroupControlCreateEvent.
            BuildControls(ControlPannel.Cycle);
            BuildControls(ControlPannel.Init);

        }
    }

    #region 协议初始化协议按钮响应函数
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OpenGroupEditor(object sender, RoutedEventArgs e)
    {
        //检查基础条件
        if (GroupComboBox.SelectedIndex == -1)
        {
            ShowMessage("请先选择或新建一个组");
            return;
        }

        // The check above reads GroupComboBox, but the group is taken by State.GroupSelectIndex.
        PacketGroupDialog groupDialog = new PacketGroupDialog(packetGroups[State.GroupSelectIndex]);
        // With Owner set, the dialog stays over this window. ShowDialog blocks until it closes,
        // and it edits the group object passed in.
        groupDialog.Owner = this;
        groupDialog.ShowDialog();
    }

    /// <summary>
    /// The cast assumes this handler is attached to a ListViewItem. Setting IsSelected makes that
    /// row the selection, which the list handlers below read through SelectedIndex.
    /// </summary>
    private void OnInitItemSelected(object sender, RoutedEventArgs e)
    {
        ((ListViewItem)sender).IsSelected = true;
    }

    /// <summary>
    /// 增加 协议初始化协议 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AddInitPacket(object sender, RoutedEventArgs e)
    {
        // A new init packet starts with DataLen 1 and a standard ID and is always appended at the
        // end of the selected group's list.
        PacketSendL1 singlePacket = new PacketSendL1();
        /*----------------- 与LIN的区别，此处多了对于类型和DataLen的初始化设置，容易忘记 -----------------*/
        singlePacket.DataLen = 1;
        singlePacket.IDType = IDTypeDef.STANDARD_ID; 
        packetGroups[State.GroupSelectIndex].InitSendList.Add(singlePacket);
        // Refresh makes the view read the list again before the new object is selected and
        // scrolled into view, so the new row is visible and highlighted.
        InitSendListView.Items.Refresh();
        InitSendListView.SelectedItem = singlePacket;
        InitSendListView.ScrollIntoView(singlePacket);
    }

    /// <summary>
    /// 复制 协议初始化协议 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CopyInitPacket(object sender, RoutedEventArgs e)
    {
        // A position of -1 means no row is selected, so there is nothing to copy.
        int posIndex = InitSendListView.SelectedIndex;
        PacketSendL1 singlePacket;
        if (posIndex == -1)
        {
            ShowMessage("请先选择一个子项");
            return;
        }

        // Serializing to JSON and reading it back yields a separate object, including new
        // hexFieldContent entries, so editing the copy leaves the source packet alone. Only
        // members that Json.NET serializes are carried over. The copy goes to the end of the list,
        // not next to its source.
        singlePacket = JsonConvert.DeserializeObject<PacketSendL1>(JsonConvert.SerializeObject(packetGroups[State.GroupSelectIndex].InitSendList[posIndex]));
        packetGroups[State.GroupSelectIndex].InitSendList.Add(singlePacket);
        InitSendListView.Items.Refresh();
        InitSendListView.SelectedItem = singlePacket;
        InitSendListView.ScrollIntoView(singlePacket);
    }

    /// <summary>
    /// 删除 协议初始化协议 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void DeleteInitPacket(object sender, RoutedEventArgs e)
    {
        // After RemoveAt, the same index now holds the item that followed, so it stays selected.
        // If the last row was removed, the new last row is selected instead. For example, with 3
        // items, deleting index 2 leaves a count of 2; 2 < 2 fails, so index 1 is selected. An
        // emptied list leaves nothing selected.
        int posIndex = InitSendListView.SelectedIndex;
        if (InitSendListView.SelectedIndex == -1)
        {
            ShowMessage("请先选择一个子项");
        }
        else
        {
            packetGroups[State.GroupSelectIndex].InitSendList.RemoveAt(posIndex);

            if (posIndex < packetGroups[State.GroupSelectIndex].InitSendList.Count)
                InitSendListView.SelectedIndex = posIndex;
            else if (packetGroups[State.GroupSelectIndex].InitSendList.Count != 0)
                InitSendListView.SelectedIndex = packetGroups[State.GroupSelectIndex].InitSendList.Count - 1;//不正常则是最后一个了.
        }
    }

    /// <summary>
    /// 上移 协议初始化协议 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MoveInitPacketUp(object sender, RoutedEventArgs e)
    {
        int posIndex;
        PacketSendL1 singlePacket;

        // Row 0 cannot move up. Otherwise Move swaps the item with the one above it, and the item
        // is selected again by reference because its index has changed.
        if (InitSendListView.SelectedIndex == -1)
        {
            ShowMessage("请先选择一个子项");
        }
        else if (InitSendListView.SelectedIndex == 0)
        {
            ShowMessage("已经到头部了");
        }
        else
        {
            posIndex = InitSendListView.SelectedIndex;
            singlePacket = packetGroups[State.GroupSelectIndex].InitSendList[posIndex];
            packetGroups[State.GroupSelectIndex].InitSendList.Move(posIndex, posIndex - 1);

            InitSendListView.SelectedItem = singlePacket;
            InitSendListView.ScrollIntoView(singlePacket);
        }
    }

    /// <summary>
    /// 下移 协议初始化协议 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MoveInitPacketDown(object sender, RoutedEventArgs e)
    {
        int posIndex;
        PacketSendL1 singlePacket;

        if (InitSendListView.SelectedIndex == -1)
        {
            ShowMessage("请先选择一个子项");
        }
        else if (InitSendListView.SelectedIndex == InitSendListView.Items.Count - 1)
        {
            ShowMessage("已经到尾部了");
        }
        else
        {
            posIndex = InitSendListView.SelectedIndex;
            singlePacket = packetGroups[State.GroupSelectIndex].InitSendList[posIndex];
            packetGroups[State.GroupSelectIndex].InitSendList.Move(posIndex, posIndex + 1);

            InitSendListView.SelectedItem = singlePacket;
            InitSendListView.ScrollIntoView(singlePacket);
        }
    }
    #endregion

    #region 协议循环发送协议上下文菜单响应函数
    /// <summary>
    /// 增加 循环发送协议 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AddCyclePacket(object sender, RoutedEventArgs e)
    {
        // A cycle packet gets the same defaults as an init packet, plus a Delay of 10.
        PacketSendL1 singlePacket = new PacketSendL1();
        /*----------------- 与LIN的区别，此处多了对于类型和DataLen的初始化设置，容易忘记 -----------------*/
        singlePacket.DataLen = 1;
        singlePacket.Delay = 10;
        singlePacket.IDType = IDTypeDef.STANDARD_ID;
        packetGroups[State.GroupSelectIndex].CycleSendList.Add(singlePacket);

        CycleSendListView.Items.Refresh();
        CycleSendListView.SelectedItem = singlePacket;
        CycleSendListView.ScrollIntoView(singlePacket);
    }

    /// <summary>
    /// 复制 循环发送协议 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CopyCyclePacket(object sender, RoutedEventArgs e)
    {
        // Same JSON-copy pattern as for init packets: the copy is independent of its source and is
        // appended at the end of CycleSendList.
        int posIndex = CycleSendListView.SelectedIndex;
        PacketSendL1 singlePacket;
        if (posIndex == -1)
        {
            ShowMessage("请先选择一个子项");
            return;
        }

        singlePacket = JsonConvert.DeserializeObject<PacketSendL1>(JsonConvert.SerializeObject(packetGroups[State.GroupSelectIndex].CycleSendList[posIndex]));
        packetGroups[State.GroupSelectIndex].CycleSendList.Add(singlePacket);
        CycleSendListView.Items.Refresh();
        CycleSendListView.SelectedItem = singlePacket;
        CycleSendListView.ScrollIntoView(singlePacket);
    }

    /// <summary>
    /// 删除 循环发送协议 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void DeleteCyclePacket(object sender, RoutedEventArgs e)
    {
        // Unlike the init version, this one returns early when nothing is selected. The
        // reselection rule after removal is the same: keep the index, or fall back to the new last
        // row.
        int posIndex = CycleSendListView.SelectedIndex;

        if (CycleSendListView.SelectedIndex == -1)
        {
            ShowMessage("请先从左侧列表中选中一个子项");
            return;
        }

        packetGroups[State.GroupSelectIndex].CycleSendList.RemoveAt(posIndex);

        if (posIndex < packetGroups[State.GroupSelectIndex].CycleSendList.Count)
            CycleSendListView.SelectedIndex = posIndex;
        else if (packetGroups[State.GroupSelectIndex].CycleSendList.Count != 0)
            CycleSendListView.SelectedIndex = packetGroups[State.GroupSelectIndex].CycleSendList.Count - 1;
    }

    /// <summary>
    /// 上移 循环发送协议 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MoveCyclePacketUp(object sender, RoutedEventArgs e)
    {
        int posIndex;
        PacketSendL1 singlePacket;

        // Same up-move rules as the init list: reject no selection and row 0, then Move to the
        // index above and reselect the moved object.
        if (CycleSendListView.SelectedIndex == -1)
        {
            ShowMessage("请先选择一个子项");
        }
        else if (CycleSendListView.SelectedIndex == 0)
        {
            ShowMessage("已经到头部了");
        }
        else
        {
            posIndex = CycleSendListView.SelectedIndex;
            singlePacket = packetGroups[State.GroupSelectIndex].CycleSendList[posIndex];
            packetGroups[State.GroupSelectIndex].CycleSendList.Move(posIndex, posIndex - 1);

            CycleSendListView.SelectedItem = singlePacket;
            CycleSendListView.ScrollIntoView(singlePacket);
        }
    }

    /// <summary>
    /// 下移 循环发送协议 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MoveCyclePacketDown(object sender, RoutedEventArgs e)
    {
        int posIndex;
        PacketSendL1 singlePacket;

        // Same bottom check and down-move as the init list, using CycleSendListView.Items.Count,
        // which matches CycleSendList because the view is bound to it.
        if (CycleSendListView.SelectedIndex == -1)
        {
            ShowMessage("请先选择一个子项");
        }
        else if (CycleSendListView.SelectedIndex == CycleSendListView.Items.Count - 1)
        {
            ShowMessage("已经到尾部了");
        }
        else
        {
            posIndex = CycleSendListView.SelectedIndex;
            singlePacket = packetGroups[State.GroupSelectIndex].CycleSendList[posIndex];
            packetGroups[State.GroupSelectIndex].CycleSendList.Move(posIndex, posIndex + 1);

            CycleSendListView.SelectedItem = singlePacket;
            CycleSendListView.ScrollIntoView(singlePacket);
        }
    }
    #endregion

    #region 协议接收按钮响应函数
    /// <summary>
    /// 增加 协议接收 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AddRecvPacket(object sender, RoutedEventArgs e)
    {
        // A receive entry is created with no preset fields, unlike the send packets above.
        PacketRecvL1 singlePacket = new PacketRecvL1();
        packetGroups[State.GroupSelectIndex].RecvHexList.Add(singlePacket);
        RecvListView.Items.Refresh();
        RecvListView.SelectedItem = singlePacket;
        RecvListView.ScrollIntoView(singlePacket);
    }

    /// <summary>
    /// 复制 协议接收 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CopyRecvPacket(object sender, RoutedEventArgs e)
    {
        // The copy is the same JSON round trip, here typed as PacketRecvL1, so the duplicate
        // shares no objects with the original.
        int posIndex = RecvListView.SelectedIndex;
        PacketRecvL1 singlePacket;
        if (posIndex == -1)
        {
            ShowMessage("请选择需要复制的条目");
            return;
        }

        singlePacket = JsonConvert.DeserializeObject<PacketRecvL1>(JsonConvert.SerializeObject(packetGroups[State.GroupSelectIndex].RecvHexList[posIndex]));
        packetGroups[State.GroupSelectIndex].RecvHexList.Add(singlePacket);

        RecvListView.Items.Refresh();
        RecvListView.SelectedItem = singlePacket;
        RecvListView.ScrollIntoView(singlePacket);
    }

    /// <summary>
    /// 删除 协议接收 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void DeleteRecvPacket(object sender, RoutedEventArgs e)
    {
        // After removal, the selection stays at the same index or moves to the new last row.
        // Nothing is selected once the list is empty.
        int posIndex = RecvListView.SelectedIndex;
        if (RecvListView.SelectedIndex == -1)
        {
            ShowMessage("请选择需要删除的条目");
            return;
        }

        packetGroups[State.GroupSelectIndex].RecvHexList.RemoveAt(posIndex);

        if (posIndex < packetGroups[State.GroupSelectIndex].RecvHexList.Count)
            RecvListView.SelectedIndex = posIndex;
        else if (packetGroups[State.GroupSelectIndex].RecvHexList.Count != 0)
            RecvListView.SelectedIndex = packetGroups[State.GroupSelectIndex].RecvHexList.Count - 1;
    }

    /// <summary>
    /// 上移 协议接收 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MoveRecvPacketUp(object sender, RoutedEventArgs e)
    {
        int posIndex;
        PacketRecvL1 singlePacket;

        // Receive entries move the same way as send packets: no selection or row 0 is rejected,
        // and the moved object is reselected by reference.
        if (RecvListView.SelectedIndex == -1)
        {
            ShowMessage("请先选择一个子项");
        }
        else if (RecvListView.SelectedIndex == 0)
        {
            ShowMessage("已经到头部了");
        }
        else
        {
            posIndex = RecvListView.SelectedIndex;
            singlePacket = packetGroups[State.GroupSelectIndex].RecvHexList[posIndex];
            packetGroups[State.GroupSelectIndex].RecvHexList.Move(posIndex, posIndex - 1);

            RecvListView.SelectedItem = singlePacket;
            RecvListView.ScrollIntoView(singlePacket);
        }
    }

    /// <summary>
    /// 下移 协议接收 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MoveRecvPacketDown(object sender, RoutedEventArgs e)
    {
        int posIndex;
        PacketRecvL1 singlePacket;

        // The bottom check uses RecvListView.Items.Count, which matches RecvHexList because the
        // view is bound to it.
        if (RecvListView.SelectedIndex == -1)
        {
            ShowMessage("请先选择一个子项");
        }
        else if (RecvListView.SelectedIndex == RecvListView.Items.Count - 1)
        {
            ShowMessage("已经到尾部了");
        }
        else
        {
            posIndex = RecvListView.SelectedIndex;
            singlePacket = packetGroups[State.GroupSelectIndex].RecvHexList[posIndex];
            packetGroups[State.GroupSelectIndex].RecvHexList.Move(posIndex, posIndex + 1);

            RecvListView.SelectedItem = singlePacket;
            RecvListView.ScrollIntoView(singlePacket);
        }
    }
    #endregion

    #region 循环发送面板各响应函数
    /// <summary>
    /// 循环发送协议 手动 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void EditSendPacket(object sender, MouseButtonEventArgs e)
    {
        // The sender must be a Button whose DataContext is a PacketSendL1. The cast throws if
        // either assumption fails. The dialog opens modally on that packet.
        PacketNameDialog nameDialog = new PacketNameDialog((PacketSendL1)(sender as Button).DataContext);
        nameDialog.Owner = this;// 固定写法.
        nameDialog.ShowDialog();
    }

    /// <summary>
    /// 手动发送全部 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnStartClick(object sender, RoutedEventArgs e)
    {
        //在这里，我们希望能够制造一个新的线程，而不是直接写一个for循环来完成...
        SendAllButton.Click -= OnStartClick;
        // The handler first unsubscribes itself, so further clicks do nothing while the init
        // packets are sent on a separate thread. It never subscribes again here, so the button
        // stays inactive until some other code adds OnStartClick back.
        new Thread(new ThreadStart(SendInitPackets)).Start();

    }

    /// <summary>
    /// 循环发送协议 start 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void StartCycle(object sender, RoutedEventArgs e)
    {
        //兜一下大底.
        if (CycleIndex >= packetGroups[State.GroupSelectIndex].CycleSendList.Count)
        {
            // If CycleIndex is at or past the end of the cycle list, the cycle is stopped and
            // reset instead of started. For example, an index of 3 with 3 packets left, or any
            // index with an empty list, ends up in StopCycle.
            StopCycle(null, null);
            return;
        }

        // When a limit is on, each start reloads the remaining count from CycleTimes, so a restart
        // counts again from the full number.
        if (State.CycleLimit)
            State.CycleRemainTimes = State.CycleTimes;

        // Calling RunCycleSend directly with a null state runs the first step on this thread at
        // once, without waiting for CycleTimer to fire.
        RunCycleSend(null);
    }

    /// <summary>
    /// 循环发送协议 stop 按钮响应函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void StopCycle(object sender, RoutedEventArgs e)
    {
        //关闭所有正在发送的子结构task
        CycleTimer.Change(Timeout.Infinite, 0);
        // The timer was just disabled with Timeout.Infinite. Resetting the index makes the next
        // start begin at the first cycle packet. Sender and args are unused, so StartCycle calls
        // this with nulls.
        CycleIndex = 0;
        // Clearing the start flag after the timer is stopped and the index reset leaves the cycle
        // fully idle, so the next StartCycle begins from the first packet.
        State.IsCycleSendStart = false;
    }

    #endregion
}
