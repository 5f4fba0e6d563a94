/*
 * Contract for asynchronously obtaining the current ExtensionManifest, with optional cancellation.
 */
namespace Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest
{
    public interface IExtensionProviderService
    {
        Task<ExtensionManifest> GetManifestAsync(
            CancellationToken cancellationToken = default);
    }
}
