using Dragablz;
using Dragablz.Dockablz;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace publicType
{
    /// <summary>
    /// WindowTabCurve.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class WindowTabCurve : Window
    {
        public WindowTabCurve()
        {
            InitializeComponent();
            Tab_Main.ClosingItemCallback = ClosingTabItem;
        }

        //탭 닫기 동작을 막을 수 있다.
        private void ClosingTabItem(ItemActionCallbackArgs<TabablzControl> args)
        {
            // Cancel is never called, so the tab still closes if a cast or timer call throws here.
            try
            {
                //닫히는 탭 컨트롤러를 찾아 Packet에 Curve열림을 해제 후 리스트에서 해제
                //없으면 eception 발생 상관 없음
                if ((args.DragablzItem.Content as TabItem).Content is UserControl_Curve uc)
                {
                    // A due time of -1 (Timeout.Infinite) stops further data-in callbacks before
                    // the timer is released.
                    uc.TimerDataIn.Change(Timeout.Infinite, 0);
                    uc.TimerDataIn.Dispose();

                    // The log-save timer follows the same stop-then-dispose order.
                    uc.timerLogSave.Change(Timeout.Infinite, 0);
                    uc.timerLogSave.Dispose();

                    //CAN 시트 관련
                    if (uc.Packet != null && uc.Packet.UcCurveList.Contains(uc))
                    {
                        // The flag is cleared only while this view is still in the packet's list.
                        uc.Packet.OpenCurve = false;
                        uc.Packet.UcCurveList.Remove(uc);
                    }
                    return;
                }
            }
            catch { }
        }

        //병합 탭
        private void ButtonMerge_Click(object sender, RoutedEventArgs e)
        {
            LYT_Main.Tile(Layout.TileType.Single);
        }

        //세로 양분 탭
        private void ButtonSingleCol_Click(object sender, RoutedEventArgs e)
        {
            LYT_Main.Tile(Layout.TileType.SingleCol);
        }

        //가로 양분 탭
        private void ButtonDoubleCol_Click(object sender, RoutedEventArgs e)
        {
            LYT_Main.Tile(Layout.TileType.DoubleCol);
        }
    }
}
