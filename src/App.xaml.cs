using System.Windows;

/// <summary>
/// The program's start: opens MainWindow (App.xaml's StartupUri).
/// </summary>
public partial class App : Application
{
}
