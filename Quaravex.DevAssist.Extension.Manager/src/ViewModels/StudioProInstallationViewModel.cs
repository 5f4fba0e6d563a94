/*
 * Turns one installation with its raw installed and latest extension versions into the texts and
 * flags of a manager row. The state is chosen in a fixed order: no latest version gives N/A, then
 * no installed version gives Install, then a parsed installed version below the latest gives
 * Update, and anything else counts as up to date.
 */
using Quaravex.DevAssist.Extension.Manager.Services;
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Versioning;

namespace Quaravex.DevAssist.Extension.Manager.ViewModels;

/// <summary>
/// One row of the manager: a Studio Pro installation with its installed and latest DevAssist versions.
/// </summary>
public class StudioProInstallationViewModel
{
    /// <summary>
    /// Raw values, where an empty string means none; "-" appears only in the display properties.
    /// </summary>
    private readonly string installedVersion;
    private readonly string latestVersion;

    public StudioProInstallationViewModel(StudioProInstallation installation, string installedVersion, string latestVersion)
    {
        Installation = installation;
        this.installedVersion = installedVersion;
        this.latestVersion = latestVersion;
    }

    public StudioProInstallation Installation { get; }

    public string MendixStudioProVersion => Installation.MendixVersion;

    public string InstalledExtensionVersion => Display(installedVersion);

    public string LatestExtensionVersion => Display(latestVersion);

    public bool IsNotApplicable => latestVersion.Length == 0;

    public bool IsInstall => !IsNotApplicable && installedVersion.Length == 0;

    /// <summary>
    /// Both sides go through VersionParser.Parse, so version.txt text that does not parse, such as
    /// "10.x", throws here; 1.1.0 against 1.2.0 gives Update, and equal or newer gives up to date.
    /// </summary>
    public bool IsUpdate => !IsNotApplicable && !IsInstall &&
                            VersionParser.Parse(installedVersion) < VersionParser.Parse(latestVersion);

    public bool IsUpToDate => !IsNotApplicable && !IsInstall && !IsUpdate;

    public string PluginStatus =>
        IsNotApplicable ? "Not available" : IsInstall ? "Not installed" : IsUpdate ? "Update available" : "Installed";

    public string ActionLabel =>
        IsNotApplicable ? "N/A" : IsInstall ? "Install" : IsUpdate ? "Update" : "Up to date";

    public bool CanExecutePrimaryAction => IsInstall || IsUpdate;

    /// <summary>
    /// Depends only on the installed copy, so a row with no latest extension, such as 11.2.0 with
    /// 1.0.0 installed, can still be uninstalled.
    /// </summary>
    public bool CanUninstall => installedVersion.Length > 0;

    private static string Display(string version) => version.Length == 0 ? "-" : version;
}
