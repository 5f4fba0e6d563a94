/*
 * Holds the user at this window while the process service reports a running process. Retry
 * rechecks the service, and Kill asks it to close or kill all instances first. The window closes
 * itself only when the check finds nothing running, and CanContinue then tells the caller it may
 * proceed.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Quaravex.DevAssist.Extension.Manager.Services;

namespace Quaravex.DevAssist.Extension.Manager.Views;

public partial class StudioProGuardWindow : Window
{
    private readonly StudioProProcessService _processService = new();
    /// <summary>
    /// Set while the close-or-kill call is awaited, so clicks on either button are ignored until it
    /// finishes.
    /// </summary>
    private bool _isBusy;

    /// <summary>
    /// Stays false if the window is closed any other way.
    /// </summary>
    public bool CanContinue { get; private set; }

    public StudioProGuardWindow()
    {
        InitializeComponent();
    }

    private void RetryClicked(object? sender, RoutedEventArgs e)
    {
        if (_isBusy)
        {
            return;
        }

        if (!_processService.IsRunning())
        {
            CanContinue = true;
            Close();
        }
    }

    private async void KillClicked(object? sender, RoutedEventArgs e)
    {
        if (_isBusy)
        {
            return;
        }

        try
        {
            _isBusy = true;
            await _processService.CloseOrKillAllAsync();

            if (!_processService.IsRunning())
            {
                CanContinue = true;
                Close();
            }
        }
        catch(Exception ex)
        {
            // A failed close or kill is only logged, and the window stays open so the user can try
            // again.
            Console.Error.WriteLine(ex);
        }
        finally
        {
            _isBusy = false;
        }
    }
}
