/*
 * Turns a row of checkboxes into a byte array for a field, and turns those bytes back into
 * checkbox states. When a box changes, changeFieldValue reads the checkbox of each item in BitList
 * in item order. It maps checked to the field's Switch On byte and anything else to Off, orders
 * the result by the field's endianness and stores it in field.HexData. It then raises
 * PacketNotified with Packet. SwitchStateConverter works the other way for one item: it reports
 * checked when the item's byte equals the switch's On value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

public partial class HexFieldEditor : UserControl
{
    public delegate void PacketNotifyHandler(publicType.PacketSendL1 packet);

    public HexFieldEditor(publicType.HexFieldContentL2 hexFieldContentL2, int subOrder = 1)
    {
        InitializeComponent();

        this.field = hexFieldContentL2;
        this.subOrder = subOrder;
    }

    //控件
    public publicType.PacketSendL1 Packet;
    private publicType.HexFieldContentL2 field;

    //回调函数
    public event PacketNotifyHandler PacketNotified;//当值改变时返回的传感器数据集
    private int subOrder = 1;

    /// <summary>
    /// 字段内容改变,调整的多选结果为数组
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void changeFieldValue(object sender, RoutedEventArgs e)
    {
        // Without a Switch definition there are no On/Off bytes to write, so HexData is left
        // unchanged.
        if (field != null && field.CreateControl != null && field.CreateControl.Switch != null)
        {
            System.Collections.Generic.List<byte> hexDataTmp = new System.Collections.Generic.List<byte>();
            byte on = field.CreateControl.Switch.On;
            byte off = field.CreateControl.Switch.Off;
            for (int i = 0; i < BitList.Items.Count; i++)
            {// 遍历容器内的每个控件
                // An item whose checkbox isn't found adds no byte, so the array can be shorter
                // than BitList's item count.
                System.Windows.Controls.CheckBox checkBox = VisualTreeHelpers.FindDescendant<System.Windows.Controls.CheckBox>(BitList.ItemContainerGenerator.ContainerFromIndex(i));
                if (checkBox != null)
                {
                    hexDataTmp.Add(checkBox.IsChecked == true ? on : off);
                }
            }

            // HexBytesConverter2 reverses by the same rule, so bytes read back show in the order
            // they were written. Example: boxes checked then unchecked, with On 1 and Off 0, give
            // {1,0}; unless big-endian is offered and chosen, HexData becomes {0,1}.
            field.HexData = field.HasBigEndian && field.IsBigEndian ?
                hexDataTmp.ToArray() : hexDataTmp.ToArray().AsEnumerable().Reverse().ToArray();

            // A null sender updates HexData without notifying listeners.
            if (PacketNotified != null && sender != null)
            {
                PacketNotified(Packet);
            }
        }
    }
}

/// <summary>
/// 开关多值转换器
/// </summary>
public class SwitchStateConverter : IMultiValueConverter
{
    /// <summary>
    /// 转换值
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null || value[1] == null) { return false; }
        else
        {
            byte check = (byte)value[0];
            // Anything other than a ControlSwitchSetL4 in the second slot reads as unchecked.
            if (value[1] is publicType.ControlSwitchSetL4 content)
            {
                return check == content.On;
            }
            else { return false; }
        }
    }

    /// <summary>
    /// 回传数据
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return new object[] { Binding.DoNothing, Binding.DoNothing };
    }
}
