using System.Diagnostics;

namespace Quaravex.DevAssist.Extension.Manager.Services;

/// <summary>
/// Finds and ends running Mendix Studio Pro processes, which hold the extension files open.
/// </summary>
public class StudioProProcessService
{
    private const string ProcessName = "studiopro";
    private static readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(5);

    public bool IsRunning()
    {
        var processes = Process.GetProcessesByName(ProcessName);
        foreach (var process in processes)
        {
            process.Dispose();
        }

        return processes.Length > 0;
    }

    /// <summary>
    /// Asks each instance to close, waits a few seconds, then kills those still running.
    /// </summary>
    public async Task CloseOrKillAllAsync()
    {
        var processes = Process.GetProcessesByName(ProcessName);
        try
        {
            foreach (var process in processes)
            {
                process.CloseMainWindow();
            }

            using var timeout = new CancellationTokenSource(CloseTimeout);
            try
            {
                await Task.WhenAll(processes.Select(process => process.WaitForExitAsync(timeout.Token)));
            }
            catch (OperationCanceledException)
            {
                // Some instances did not close in time; they are killed below.
            }

            foreach (var process in processes.Where(process => !process.HasExited))
            {
                process.Kill(entireProcessTree: true);
                await process.WaitForExitAsync();
            }
        }
        finally
        {
            foreach (var process in processes)
            {
                process.Dispose();
            }
        }
    }
}
