/*
 * Internal contract for choosing the highest compatible manifest entry for a Mendix version, or
 * null.
 */
namespace Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Resolution
{
    using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest;

    internal interface IExtensionResolver
    {
        ExtensionManifestEntry? ResolveHighestCompatible(string mendixVersion, ExtensionManifest manifest);
    }
}
