using System.IO.Compression;
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Versioning;

namespace Quaravex.DevAssist.Extension.Manager.Services;

/// <summary>
/// One Studio Pro installation: a folder under the install root named by its version.
/// </summary>
public record StudioProInstallation(string MendixVersion, string InstallationPath)
{
    public string ExtensionPath => Path.Combine(InstallationPath, "modeler", "extensions", "DevAssist");

    public string VersionFilePath => Path.Combine(ExtensionPath, "version.txt");
}

/// <summary>
/// Reads the Studio Pro installations under MENDIX_INSTALL_ROOT and puts the DevAssist extension
/// in place or removes it.
/// </summary>
public class StudioProInstallationService
{
    private static string GetInstallRoot() =>
        Environment.GetEnvironmentVariable("MENDIX_INSTALL_ROOT") is { Length: > 0 } root
            ? root
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Mendix");

    public IReadOnlyList<StudioProInstallation> GetInstallations()
    {
        var root = GetInstallRoot();
        if (!Directory.Exists(root))
        {
            return [];
        }

        return Directory.GetDirectories(root)
            .Select(path => (Path: path, Version: TryParse(Path.GetFileName(path))))
            .Where(folder => folder.Version != null)
            .OrderBy(folder => folder.Version)
            .Select(folder => new StudioProInstallation(Path.GetFileName(folder.Path), folder.Path))
            .ToList();
    }

    /// <summary>
    /// The installed extension version, or empty when none is installed.
    /// </summary>
    public string GetInstalledExtensionVersion(StudioProInstallation installation) =>
        File.Exists(installation.VersionFilePath) ? File.ReadAllText(installation.VersionFilePath).Trim() : string.Empty;

    /// <summary>
    /// Replaces any older copy with the artifact's files and records the extension version.
    /// </summary>
    public async Task InstallAsync(StudioProInstallation installation, Stream artifact, string extensionVersion)
    {
        Uninstall(installation);
        Directory.CreateDirectory(installation.ExtensionPath);
        await ZipFile.ExtractToDirectoryAsync(artifact, installation.ExtensionPath);
        await File.WriteAllTextAsync(installation.VersionFilePath, extensionVersion);
    }

    public void Uninstall(StudioProInstallation installation)
    {
        if (Directory.Exists(installation.ExtensionPath))
        {
            Directory.Delete(installation.ExtensionPath, recursive: true);
        }
    }

    private static Version? TryParse(string name)
    {
        try
        {
            return VersionParser.Parse(name);
        }
        catch (Exception ex) when (ex is FormatException or ArgumentException)
        {
            return null;
        }
    }
}
