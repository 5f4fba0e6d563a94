/*
 * Drives the manager's view models and windows on the headless Avalonia platform against the stub
 * server. Each test gets a fresh temporary install root, and the constructor points
 * MENDIX_INSTALL_ROOT and QUARAVEX_API_URL at it and at the stub API before the view model reads
 * them. AddInstallation lays out version-named folders with or without an installed copy, and
 * CreateViewModelAsync waits for the first refresh, so assertions see the listed rows.
 */
using System.Diagnostics;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Quaravex.DevAssist.Extension.Manager;
using Quaravex.DevAssist.Extension.Manager.Services;
using Quaravex.DevAssist.Extension.Manager.ViewModels;
using Quaravex.DevAssist.Extension.Manager.Views;

[assembly: AvaloniaTestApplication(typeof(Quaravex.DevAssist.Tests.ManagerTests))]

namespace Quaravex.DevAssist.Tests;

/// <summary>
/// The shared collection gives one running StubServerFixture, and xUnit runs the collection's tests
/// one at a time, which the process-wide environment variables set in the constructor depend on.
/// </summary>
[Collection("stub server")]
public sealed class ManagerTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own empty install root,
    /// deleted in Dispose.
    /// </summary>
    private readonly string installRoot = Directory.CreateTempSubdirectory("mendix-").FullName;

    public ManagerTests()
    {
        Environment.SetEnvironmentVariable("MENDIX_INSTALL_ROOT", installRoot);
        Environment.SetEnvironmentVariable("QUARAVEX_API_URL", StubServerFixture.ApiUrl);
    }

    /// <summary>
    /// Named by the AvaloniaTestApplication attribute above as the app the Avalonia tests run in.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    public void Dispose() => Directory.Delete(installRoot, recursive: true);

    /// <summary>
    /// With a version, writes version.txt plus a stale.dll marker that the update test expects to
    /// disappear.
    /// </summary>
    private void AddInstallation(string mendixVersion, string? installedExtensionVersion = null)
    {
        var extension = Path.Combine(installRoot, mendixVersion, "modeler", "extensions", "DevAssist");
        Directory.CreateDirectory(Path.Combine(installRoot, mendixVersion));
        if (installedExtensionVersion != null)
        {
            Directory.CreateDirectory(extension);
            File.WriteAllText(Path.Combine(extension, "version.txt"), installedExtensionVersion);
            File.WriteAllText(Path.Combine(extension, "stale.dll"), "older copy");
        }
    }

    private static async Task<MainWindowViewModel> CreateViewModelAsync()
    {
        var viewModel = new MainWindowViewModel();
        // Waits for the refresh started by the constructor; the task is set because the
        // constructor has already executed the command.
        await viewModel.RefreshCommand.ExecutionTask!;
        return viewModel;
    }

    [AvaloniaFact]
    public async Task Start_with_Studio_Pro_running_shows_the_guard_which_closes_it_and_opens_the_manager()
    {
        // Starts the program named studiopro from the test output folder, so that
        // GetProcessesByName finds a running instance.
        using var studioPro = Process.Start(Path.Combine(AppContext.BaseDirectory, "studiopro"))!;
        var processService = new StudioProProcessService();
        Assert.True(processService.IsRunning());
        using var desktop = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        try
        {
            new App { ApplicationLifetime = desktop }.OnFrameworkInitializationCompleted();
            var guard = Assert.IsType<StudioProGuardWindow>(desktop.MainWindow);

            guard.GetVisualDescendants().OfType<Button>().Single(button => Equals(button.Content, "Close Studio Pro for me"))
                .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            // Polls for at most 200 × 50 ms = 10 s, longer than the 5 s close timeout followed by
            // a kill.
            for (var wait = 0; wait < 200 && desktop.MainWindow is not MainWindow; wait++)
            {
                await Task.Delay(50);
            }

            Assert.IsType<MainWindow>(desktop.MainWindow);
            Assert.False(processService.IsRunning());
            desktop.MainWindow.Close();
        }
        finally
        {
            // Ends the started process if an assertion failed before the guard did.
            if (!studioPro.HasExited)
            {
                studioPro.Kill(entireProcessTree: true);
            }
        }
    }

    [AvaloniaFact]
    public async Task List_shows_each_installation_in_its_state_in_the_main_window()
    {
        // Expected order is by parsed version, 9.24.5.30000, 10.2.0, 10.6.1.50000, 11.2.0;
        // "not-a-version" does not parse and is left out.
        AddInstallation("9.24.5.30000");
        AddInstallation("10.6.1.50000", "1.1.0");
        AddInstallation("10.2.0", "1.1.0");
        AddInstallation("11.2.0", "1.0.0");
        AddInstallation("not-a-version");

        using var viewModel = await CreateViewModelAsync();

        // The latest versions come from the stub share's manifest; 11.2.0 has no entry there, so
        // it reads N/A although 1.0.0 is installed.
        Assert.Equal(
            [
                ("9.24.5.30000", "Not installed", "-", "1.0.0", "Install", true, false),
                ("10.2.0", "Installed", "1.1.0", "1.1.0", "Up to date", false, true),
                ("10.6.1.50000", "Update available", "1.1.0", "1.2.0", "Update", true, true),
                ("11.2.0", "Not available", "1.0.0", "-", "N/A", false, true),
            ],
            viewModel.Installations.Select(row => (row.MendixStudioProVersion, row.PluginStatus, row.InstalledExtensionVersion,
                row.LatestExtensionVersion, row.ActionLabel, row.CanExecutePrimaryAction, row.CanUninstall)));

        var window = new MainWindow { DataContext = viewModel };
        window.Show();
        Assert.Contains(window.GetVisualDescendants().OfType<TextBlock>(), text => text.Text == $"Version {viewModel.AppVersion}");
        window.Close();
    }

    [Fact]
    public async Task Update_replaces_the_older_copy_and_uninstall_removes_it()
    {
        AddInstallation("10.6.1.50000", "1.1.0");
        var extension = Path.Combine(installRoot, "10.6.1.50000", "modeler", "extensions", "DevAssist");
        using var viewModel = await CreateViewModelAsync();

        // Calls the public method directly, skipping the dialogs, which would need a main window
        // that this plain Fact does not create.
        await viewModel.InstallExtensionAsync(viewModel.Installations.Single());

        Assert.Equal("1.2.0", File.ReadAllText(Path.Combine(extension, "version.txt")));
        Assert.True(File.Exists(Path.Combine(extension, "DevAssist.txt")));
        Assert.False(File.Exists(Path.Combine(extension, "stale.dll")));
        Assert.Equal("Up to date", viewModel.Installations.Single().ActionLabel);

        await viewModel.UninstallExtensionAsync(viewModel.Installations.Single());

        Assert.False(Directory.Exists(extension));
        Assert.Equal("Install", viewModel.Installations.Single().ActionLabel);
    }

    [Fact]
    public async Task Unreachable_api_shows_offline_until_a_refresh_reaches_it()
    {
        AddInstallation("10.6.1.50000");
        // Port 1 on loopback is expected to refuse the connection, giving an HttpRequestException
        // and so the Offline state.
        Environment.SetEnvironmentVariable("QUARAVEX_API_URL", "http://127.0.0.1:1/devassist-extension-manager-api");
        using var viewModel = await CreateViewModelAsync();

        Assert.True(viewModel.IsOffline);
        Assert.Contains("http://127.0.0.1:1/devassist-extension-manager-api", viewModel.OfflineMessage);

        Environment.SetEnvironmentVariable("QUARAVEX_API_URL", StubServerFixture.ApiUrl);
        // The same view model recovers once the variable points at the stub again, because ApiUrl
        // is read on each request.
        await viewModel.RefreshCommand.ExecuteAsync(null);

        Assert.False(viewModel.IsOffline);
        Assert.Single(viewModel.Installations);
    }
}
