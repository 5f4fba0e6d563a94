/*
 * Avalonia window that loads its XAML markup when constructed and closes itself from a click
 * handler.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Quaravex.DevAssist.Extension.Manager.Views;

public class MainWindow : Window
{
    public MainWindow()
    {
        this.InitializeComponent(true);
    }


    private void CloseClicked(object? sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Passing false skips loading the markup entirely.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
