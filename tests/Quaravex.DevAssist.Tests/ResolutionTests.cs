/*
 * Unit tests of VersionParser and ExtensionResolver on in-memory inputs, with no server involved.
 */
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest;
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Resolution;
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Versioning;

namespace Quaravex.DevAssist.Tests;

public class ResolutionTests
{
    /// <summary>
    /// One part is padded to two, "10" becoming 10.0; surrounding spaces are trimmed; the empty
    /// part in "10..2" is skipped, giving 10.2.
    /// </summary>
    [Theory]
    [InlineData("10", "10.0")]
    [InlineData("10.6", "10.6")]
    [InlineData(" 10.6.1 ", "10.6.1")]
    [InlineData("10.6.1.42", "10.6.1.42")]
    [InlineData("10..2", "10.2")]
    public void Parse_reads_one_to_four_parts(string input, string expected)
    {
        Assert.Equal(Version.Parse(expected), VersionParser.Parse(input));
    }

    /// <summary>
    /// Five parts or a non-numeric part give FormatException, while blank input gives
    /// ArgumentException.
    /// </summary>
    [Theory]
    [InlineData("1.2.3.4.5", typeof(FormatException))]
    [InlineData("10.x", typeof(FormatException))]
    [InlineData("  ", typeof(ArgumentException))]
    public void Parse_rejects_malformed_versions(string input, Type expected)
    {
        Assert.Throws(expected, () => VersionParser.Parse(input));
    }

    /// <summary>
    /// The ranges overlap: any version from 10.6 up to 11.0 lies in both the 1.1.0 and 1.2.0
    /// entries.
    /// </summary>
    private static readonly ExtensionManifest Manifest = new()
    {
        Extensions =
        {
            new() { VersionStartIncluding = "9.24", VersionEndExcluding = "10.0", ExtensionVersion = "1.0.0" },
            new() { VersionStartIncluding = "10.0", VersionEndExcluding = "11.0", ExtensionVersion = "1.1.0" },
            new() { VersionStartIncluding = "10.6", VersionEndExcluding = "11.0", ExtensionVersion = "1.2.0" },
        }
    };

    /// <summary>
    /// 10.6.2 fits 1.1.0 and 1.2.0 and the higher wins; 11.0 falls on an excluded end and 9.23.9
    /// lies below every start.
    /// </summary>
    [Theory]
    [InlineData("9.24", "1.0.0")]
    [InlineData("10.0", "1.1.0")]
    [InlineData("10.6.2", "1.2.0")]
    [InlineData("11.0", null)]
    [InlineData("9.23.9", null)]
    public void ResolveHighestCompatible_picks_highest_in_half_open_ranges(string mendixVersion, string? expected)
    {
        var entry = new ExtensionResolver().ResolveHighestCompatible(mendixVersion, Manifest);

        Assert.Equal(expected, entry?.ExtensionVersion);
    }

    [Fact]
    public void ResolveHighestCompatible_requires_a_version()
    {
        Assert.Throws<ArgumentException>(() => new ExtensionResolver().ResolveHighestCompatible(" ", Manifest));
    }
}
