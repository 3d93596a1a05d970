/*
 * Prefills the box with the given int, selected for overtyping. OK succeeds only if the text
 * parses as a ushort (0 to 65535): it sets ParsedValue and DialogResult true. Otherwise a message
 * shows and the window stays open.
 */
using System;
using System.Windows;

/// <summary>
/// Asks the user for an unsigned 16-bit value; the parsed value is kept in ParsedValue.
/// </summary>
public partial class ValueInputWindow : Window
{
    /// <summary>
    /// TryParse leaves this at 0 on failure, so read it only when DialogResult is true.
    /// </summary>
    public ushort ParsedValue;

    public ValueInputWindow(int value)
    {
        InitializeComponent();
        // A starting value outside 0–65535, such as -1 or 70000, is shown as it is but fails on OK
        // unless edited.
        ValueTextBox.Text = value.ToString();
        ValueTextBox.Focus();
        ValueTextBox.SelectAll();
    }

    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        if (ushort.TryParse(ValueTextBox.Text, out ParsedValue))
        {
            DialogResult = true;
            Close();
        }
        else
        {
            Lengths.ShowConfirm(Module.ej<string>(654224335), Module.eg<string>(-452548704), this);
        }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e) => Close();

    private void Window_Closed(object sender, EventArgs e)
    {
        Window owner = Owner;
        if (owner != null)
            owner.Activate();
    }
}
