/*
 * Turns dotted strings such as "10.6.1" into System.Version so that ranges and extension versions
 * compare numerically. Parse trims the input, splits it on dots, reads up to four integer
 * components through GetPart, and always builds a Version with at least a major and a minor part.
 */
using System;

namespace Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Versioning
{
    public static class VersionParser
    {
        public static Version Parse(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                throw new ArgumentException("Version cannot be null or empty.", nameof(version));
            }

            version = version.Trim();

            // RemoveEmptyEntries makes "10..6" read as 10.6 and ignores a trailing dot.
            var parts = version.Split('.', StringSplitOptions.RemoveEmptyEntries);

            // All four slots are parsed before the length check, so a missing component reads as
            // 0, and "1.x.2.3.4" fails on 'x' rather than on having five parts.
            var major = GetPart(parts, 0);
            var minor = GetPart(parts, 1);
            var patch = GetPart(parts, 2);
            var build = GetPart(parts, 3);

            // A single part still yields two components, so "10" becomes 10.0. Version treats an
            // unset build or revision as -1, so 10.0 compares below 10.0.0.
            return parts.Length switch
            {
                1 => new Version(major, minor),
                2 => new Version(major, minor),
                3 => new Version(major, minor, patch),
                4 => new Version(major, minor, patch, build),
                _ => throw new FormatException($"Invalid version format '{version}'")
            };
        }

        private static int GetPart(string[] parts, int index)
        {
            if (index >= parts.Length)
            {
                return 0;
            }

            // TryParse accepts a sign, so "-1" passes here and the Version constructor then throws
            // ArgumentOutOfRangeException.
            if (!int.TryParse(parts[index], out var value))
            {
                throw new FormatException($"Invalid version component '{parts[index]}'");
            }

            return value;
        }
    }
}
