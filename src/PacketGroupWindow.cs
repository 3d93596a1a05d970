/*
 * Binds the given packet-group collection to the list box through its DataContext, so the list
 * shows the caller's own collection. Focusing an item selects it, OK closes with DialogResult
 * true, and closing re-activates the owner.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Lists the packet groups; an item that receives focus becomes selected.
/// </summary>
public partial class PacketGroupWindow : Window
{
    private ObservableCollection<publicType.PacketGroupL0> groups;

    public PacketGroupWindow(ObservableCollection<publicType.PacketGroupL0> src)
    {
        InitializeComponent();
        groups = src;
        PacketGroupListBox.DataContext = groups;
    }

    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        Window owner = Owner;
        if (owner != null)
            owner.Activate();
    }

    /// <summary>
    /// The selection follows focus whenever focus moves into an item, whether by keyboard or mouse.
    /// </summary>
    private void ListBoxItem_GotFocus(object sender, RoutedEventArgs e) => ((ListBoxItem)sender).IsSelected = true;
}
