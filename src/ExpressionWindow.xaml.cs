/*
 * Edits a converter's Expression text. The constructor loads that text into the box. OK applies
 * three fixed text replacements, checks the result with Lengths.ValidateExpression, and writes it
 * back unless one of the two reported error kinds comes up. Pasting clipboard text that matches a
 * fixed pattern is blocked, and Return drops keyboard focus. Preview brings forward any open
 * PreviewWindow instead of opening another.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using publicType; // RecvContentDataConvertL3, ExpErrType

/// <summary>
/// A small window used to let the user edit the expression of a received-data converter.
/// The expression is normalized and validated before it is stored.
/// </summary>
public partial class ExpressionWindow : Window
{
    private publicType.RecvContentDataConvertL3 recvConv;
    private PreviewWindow previewWindow;

    public ExpressionWindow(publicType.RecvContentDataConvertL3 recvConvert)
    {
        InitializeComponent();
        recvConv = recvConvert;
        ExpressionTextBox.Text = recvConv.Expression;
    }

    // ------------------------------------------------------------------ OK
    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        // The replacements run in order, so each one sees the output of the one before. The
        // normalized text goes back into the box so the user sees what was validated.
        ExpressionTextBox.Text = ExpressionTextBox.Text
                                     .Replace(Module.ek<string>(1952978236), Module.ei<string>(-64851239))
                                     .Replace(Module.ej<string>(151083832), Module.ei<string>(-2133319819))
                                     .Replace(Module.ek<string>(826163784), Module.ek<string>(-1792085864));

        ExpErrType err = Lengths.ValidateExpression(ExpressionTextBox.Text);
        // ErrNull does not return: it falls through to store empty text and close with
        // DialogResult true.
        if (err == ExpErrType.ErrNull)
        {
            // an empty expression is stored as empty text
            ExpressionTextBox.Text = "";
        }
        else if (err == ExpErrType.ErrWithOutX)
        {
            // On this error and the next, the window stays open with DialogResult unset. The
            // message includes the normalized text.
            Lengths.ShowConfirm(Module.ej<string>(654224335),
                                Module.ek<string>(1638593677) + ExpressionTextBox.Text + Module.eg<string>(-1481099940),
                                this);
            return;
        }
        else if (err == ExpErrType.ErrHasError)
        {
            Lengths.ShowConfirm(Module.ei<string>(128235708),
                                Module.eg<string>(1482987723) + ExpressionTextBox.Text + Module.ek<string>(758101086),
                                this);
            return;
        }

        // Reached for ErrNull and for any result not tested above.
        recvConv.Expression = ExpressionTextBox.Text;
        DialogResult = true;
        Close();
    }

    // ------------------------------------------------------------------ events
    private void btnCancel_Click(object sender, RoutedEventArgs e) => Close();

    private void pasteData_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            string text = Clipboard.GetText();
            // Marking the event handled cancels the paste only when the clipboard text matches;
            // otherwise the default paste goes ahead.
            if (new Regex(Module.ei<string>(2105565594)).IsMatch(text))
                e.Handled = true;
        }
    }

    private void ExpressionTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // Clears both the logical focus in the box's focus scope and keyboard focus, so Return
            // takes focus off the box.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
            Keyboard.ClearFocus();
        }
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        // Re-activating the owner on close hands focus back to the window that opened this one.
        Window owner = Owner;
        if (owner != null)
            owner.Activate();
    }

    private void btnPreview_Click(object sender, RoutedEventArgs e)
    {
        bool found = false;
        foreach (Window window in Application.Current.Windows)
        {
            // The exact type comparison skips subclasses of PreviewWindow. Every match is
            // activated and restored, not just the first.
            if (window.GetType() == typeof(PreviewWindow))
            {
                window.Activate();
                window.WindowState = WindowState.Normal;
                found = true;
            }
        }

        if (!found)
        {
            // Owned by this window, so it stays above it.
            previewWindow = new PreviewWindow();
            previewWindow.Owner = this;
            previewWindow.Show();
        }
    }
}
