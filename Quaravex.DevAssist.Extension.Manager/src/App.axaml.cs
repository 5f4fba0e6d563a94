/*
 * Starts the desktop app, first checking the process service for a running instance. If one is
 * found, a guard window becomes the main window, and its Closed handler either opens the real main
 * window or shuts down, depending on CanContinue. Otherwise the main window opens at once. Each
 * main window gets a new view model.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Quaravex.DevAssist.Extension.Manager.ViewModels;
using Quaravex.DevAssist.Extension.Manager.Views;

namespace Quaravex.DevAssist.Extension.Manager;

public class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Check if Studio Pro is running and block until it's closed
            var processService = new Services.StudioProProcessService();
            if (processService.IsRunning())
            {
                var guardWindow = new StudioProGuardWindow();

                guardWindow.Closed += (_, _) =>
                {
                    if (guardWindow.CanContinue)
                    {
                        ShowMainWindow(desktop);
                    }
                    else
                    {
                        desktop.Shutdown();
                    }
                };

                // Only the Closed handler above decides what happens next, so the guard window
                // must be closed before the real main window can appear.
                desktop.MainWindow = guardWindow;
                guardWindow.Show();
            }
            else
            {
                ShowMainWindow(desktop);
            }
        }

        base.OnFrameworkInitializationCompleted();
    }

    private static void ShowMainWindow(IClassicDesktopStyleApplicationLifetime desktop)
    {
        var viewModel = new MainWindowViewModel();

        var window = new MainWindow
        {
            DataContext = viewModel
        };

        // The view model lives exactly as long as this window and is disposed when it closes.
        window.Closed += (_, _) => viewModel.Dispose();

        desktop.MainWindow = window;
        window.Show();
    }
}
