using System.Windows;

/// <summary>
/// A short reference on writing a receive expression, opened by ExpressionWindow's Preview button.
/// </summary>
public partial class PreviewWindow : Window
{
    public PreviewWindow()
    {
        InitializeComponent();
    }
}
