/*
 * Picks from an ExtensionManifest the entry whose half-open Studio Pro range contains a given
 * Mendix version, preferring the highest extension version. Every version string goes through
 * VersionParser, so comparisons follow System.Version ordering rather than text order.
 */
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest;
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Versioning;
using System;
using System.Linq;

namespace Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Resolution
{
    public sealed class ExtensionResolver : IExtensionResolver
    {
        /// <summary>
        /// Parses the requested version once, keeps entries whose range contains it, and sorts them
        /// by parsed ExtensionVersion, highest first. For example, for 10.6.1 the entries
        /// [10.0,10.12)→2.1 and [10.6,11.0)→2.3 both match, and 2.3 is returned. When nothing
        /// matches, FirstOrDefault yields null. OrderByDescending is stable, so among equal
        /// extension versions the earliest one in the manifest wins.
        /// </summary>
        public ExtensionManifestEntry ResolveHighestCompatible(string mendixVersion, ExtensionManifest manifest)
        {
            ArgumentNullException.ThrowIfNull(manifest);

            if (string.IsNullOrWhiteSpace(mendixVersion))
            {
                throw new ArgumentException("Mendix version is required.", nameof(mendixVersion));
            }

            var requestedVersion = VersionParser.Parse(mendixVersion);

            return manifest.Extensions
                .Where(entry => IsCompatible(requestedVersion, entry))
                .OrderByDescending(entry => VersionParser.Parse(entry.ExtensionVersion))
                .FirstOrDefault();
        }

        /// <summary>
        /// The start is inclusive and the end exclusive, so 10.12 falls outside [10.0,10.12). A
        /// blank or malformed bound makes VersionParser throw.
        /// </summary>
        private static bool IsCompatible(System.Version requestedVersion, ExtensionManifestEntry entry)
        {
            var startVersion = VersionParser.Parse(entry.VersionStartIncluding);
            var endVersion = VersionParser.Parse(entry.VersionEndExcluding);

            return requestedVersion >= startVersion &&
                   requestedVersion < endVersion;
        }
    }
}
