/*
 * Backs the main window: the constructor starts a refresh, which lists the Studio Pro
 * installations from StudioProInstallationService, asks ExtensionApiClient for the latest
 * extension of each, and replaces the rows in Installations. The Install and Uninstall commands
 * first ask for confirmation in a dialog, then call the public InstallExtensionAsync or
 * UninstallExtensionAsync, which change the files and refresh again. Any HttpRequestException or
 * TaskCanceledException from the API sets IsOffline and OfflineMessage, and the next successful
 * refresh clears them. The dialogs and the progress window are owned by the desktop main window,
 * so the commands need a classic desktop lifetime with a main window.
 */
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Quaravex.DevAssist.Extension.Manager.Services;
using Quaravex.DevAssist.Extension.Manager.Views;

namespace Quaravex.DevAssist.Extension.Manager.ViewModels;

public partial class MainWindowViewModel : ObservableObject, IDisposable
{
    private readonly StudioProInstallationService installationService = new();
    private readonly ExtensionApiClient apiClient = new();

    /// <summary>
    /// The toolkit generates the public IsOffline property from this field; set the property, not
    /// the field, so bindings are notified.
    /// </summary>
    [ObservableProperty]
    private bool isOffline;

    [ObservableProperty]
    private string offlineMessage = string.Empty;

    public MainWindowViewModel()
    {
        // The first refresh is started but not awaited; code that needs the rows waits on
        // RefreshCommand.ExecutionTask.
        RefreshCommand.Execute(null);
    }

    public string AppVersion { get; } = typeof(MainWindowViewModel).Assembly.GetName().Version?.ToString(3) ?? string.Empty;

    public ObservableCollection<StudioProInstallationViewModel> Installations { get; } = [];

    /// <summary>
    /// Reads the installations and asks the API for the latest extension of each; an API that
    /// can't be reached turns on the Offline overlay.
    /// </summary>
    [RelayCommand]
    private async Task RefreshAsync()
    {
        try
        {
            var rows = new List<StudioProInstallationViewModel>();
            // One API call per installation, awaited in turn; the row order is the version order
            // that GetInstallations returns.
            foreach (var installation in installationService.GetInstallations())
            {
                var latest = await apiClient.GetLatestAsync(installation.MendixVersion);
                rows.Add(new StudioProInstallationViewModel(
                    installation, installationService.GetInstalledExtensionVersion(installation), latest.ExtensionVersion));
            }

            // The collection is cleared only after every API call has succeeded, so a failed
            // refresh leaves the previous rows in place under the Offline overlay.
            Installations.Clear();
            foreach (var row in rows)
            {
                Installations.Add(row);
            }

            IsOffline = false;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            // Other exceptions, such as a JsonException from the response or an IO error reading
            // the install root, are not caught here.
            ShowOffline(ex);
        }
    }

    [RelayCommand]
    private async Task InstallAsync(StudioProInstallationViewModel row)
    {
        // The row's ActionLabel is the verb of the question, title and button, e.g. "Update
        // DevAssist 1.2.0 for Mendix Studio Pro 10.6.1.50000?".
        var action = row.ActionLabel;
        if (!await ConfirmAsync(
                $"{action} DevAssist {row.LatestExtensionVersion} for Mendix Studio Pro {row.MendixStudioProVersion}?",
                $"{action} DevAssist", action))
        {
            return;
        }

        var progress = new ProgressWindow($"{action} DevAssist",
            $"Downloading and installing DevAssist {row.LatestExtensionVersion}...");
        progress.Show(GetMainWindow()!);
        try
        {
            // A failing refresh at the end of the install is handled inside RefreshAsync, so only
            // download and API errors arrive at the catch below.
            await InstallExtensionAsync(row);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            ShowOffline(ex);
        }
        finally
        {
            // The progress window closes on every outcome, including exceptions that the catch
            // lets through.
            progress.Close();
        }
    }

    [RelayCommand]
    private async Task UninstallAsync(StudioProInstallationViewModel row)
    {
        if (await ConfirmAsync(
                $"Uninstall DevAssist {row.InstalledExtensionVersion} from Mendix Studio Pro {row.MendixStudioProVersion}?",
                "Uninstall DevAssist", "Uninstall"))
        {
            await UninstallExtensionAsync(row);
        }
    }

    /// <summary>
    /// What Install and Update do once confirmed: download the artifact, put it in place, refresh.
    /// </summary>
    public async Task InstallExtensionAsync(StudioProInstallationViewModel row)
    {
        // The download stream, and with it the HTTP response, is released before the refresh
        // starts.
        await using (var artifact = await apiClient.DownloadAsync(row.MendixStudioProVersion))
        {
            await installationService.InstallAsync(row.Installation, artifact, row.LatestExtensionVersion);
        }

        // These public methods skip the confirmation and progress windows, which lets the tests
        // call them without a main window.
        await RefreshAsync();
    }

    /// <summary>
    /// What Uninstall does once confirmed: remove the extension folder, refresh.
    /// </summary>
    public async Task UninstallExtensionAsync(StudioProInstallationViewModel row)
    {
        // Removing the folder needs no API, so it works offline; only the refresh afterwards can
        // turn on the overlay.
        installationService.Uninstall(row.Installation);
        await RefreshAsync();
    }

    public void Dispose() => apiClient.Dispose();

    private void ShowOffline(Exception ex)
    {
        // ApiUrl is computed on each access, so the message names the URL in use at the time of
        // the failure.
        OfflineMessage = $"The DevAssist extension manager API at {apiClient.ApiUrl} can't be reached: {ex.Message}";
        IsOffline = true;
    }

    private static Window? GetMainWindow() =>
        (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

    private static async Task<bool> ConfirmAsync(string message, string title, string buttonText)
    {
        var confirm = new ConfirmWindow(message, title, buttonText);
        await confirm.ShowDialog(GetMainWindow()!);
        return confirm.Confirmed;
    }
}
