using Avalonia;

namespace Quaravex.DevAssist.Extension.Manager;

internal class Program
{
    /// <summary>
    /// App relies on this classic desktop lifetime to show its windows.
    /// </summary>
    public static void Main(string[] args)
        => BuildAvaloniaApp()
            .StartWithClassicDesktopLifetime(args);

    // Avalonia configuration, don't remove; also used by visual designer.
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect();
}
