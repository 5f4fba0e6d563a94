/*
 * Runs the Azure Files extension and manager providers against the stub share, whose manifests and
 * zip files sit in the share folder of the test output. Results are checked against those files on
 * disk byte for byte.
 */
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest;

namespace Quaravex.DevAssist.Tests;

[Collection("stub server")]
public class ProviderTests
{
    /// <summary>
    /// Takes ownership of the stream and disposes it after copying it out.
    /// </summary>
    private static async Task<byte[]> ReadAllAsync(Stream stream)
    {
        await using (stream)
        {
            var copy = new MemoryStream();
            await stream.CopyToAsync(copy);
            return copy.ToArray();
        }
    }

    /// <summary>
    /// With no match the provider still returns an entry, with empty version and path, rather than
    /// null.
    /// </summary>
    [Theory]
    [InlineData("10.6.1", "1.2.0", "extensions/DevAssist-1.2.0.zip")]
    [InlineData("11.1", "", "")]
    public async Task Extension_latest_entry_is_highest_match_or_empty(string mendixVersion, string extensionVersion, string artifactPath)
    {
        using var provider = new AzureFilesExtensionProviderService(StubServerFixture.Share("extensions/manifest.json"));

        var entry = await provider.GetLatestAvailableVersionInformation(mendixVersion);

        Assert.Equal((extensionVersion, artifactPath), (entry.ExtensionVersion, entry.ArtifactPath));
    }

    [Fact]
    public async Task Extension_stream_holds_the_artifact_bytes()
    {
        using var provider = new AzureFilesExtensionProviderService(StubServerFixture.Share("extensions/manifest.json"));

        // Mendix 9.24 resolves to the 1.0.0 artifact, read back through the stub's ranged GETs.
        var bytes = await ReadAllAsync(await provider.GetExtensionStreamByMendixVersionAsync("9.24"));

        Assert.Equal(File.ReadAllBytes(Path.Combine(StubServerFixture.ShareFolder, "extensions/DevAssist-1.0.0.zip")), bytes);
    }

    [Fact]
    public async Task Missing_manifest_throws_FileNotFoundException()
    {
        // The stub answers 404 with ResourceNotFound for this path, which both providers turn into
        // FileNotFoundException.
        using var extensions = new AzureFilesExtensionProviderService(StubServerFixture.Share("missing/manifest.json"));
        using var managers = new AzureFilesManagerProviderService(StubServerFixture.Share("missing/manifest.json"));

        await Assert.ThrowsAsync<FileNotFoundException>(() => extensions.GetManifestAsync());
        await Assert.ThrowsAsync<FileNotFoundException>(() => managers.GetManagerManifestAsync());
    }

    [Fact]
    public async Task Manager_latest_is_the_highest_version_and_streams_its_artifact()
    {
        using var provider = new AzureFilesManagerProviderService(StubServerFixture.Share("manager/manifest.json"));

        var latest = await provider.GetLatestManagerVersionAsync();
        var bytes = await ReadAllAsync(await provider.GetLatestManagerStreamAsync());

        // As strings "1.9.0" would sort above "1.10.0", so this picks the highest by version
        // number.
        Assert.Equal("1.10.0", latest?.ManagerVersion);
        Assert.Equal(File.ReadAllBytes(Path.Combine(StubServerFixture.ShareFolder, "manager/DevAssistExtensionManager-1.10.0.zip")), bytes);
    }

    [Fact]
    public async Task Manager_stream_by_version_ignores_case_and_rejects_unknown_versions()
    {
        // The stub reads each file on every request, so a manifest written during the run is
        // served at once.
        File.WriteAllText(Path.Combine(StubServerFixture.ShareFolder, "manager/cased-manifest.json"),
            """{ "managers": [ { "managerVersion": "1.9.0-RC", "artifactPath": "manager/DevAssistExtensionManager-1.9.0.zip" } ] }""");
        using var provider = new AzureFilesManagerProviderService(StubServerFixture.Share("manager/cased-manifest.json"));

        // The requested "1.9.0-rc" matches the manifest's "1.9.0-RC" despite the different case.
        var bytes = await ReadAllAsync(await provider.GetManagerStreamByVersionAsync("1.9.0-rc"));

        Assert.Equal(File.ReadAllBytes(Path.Combine(StubServerFixture.ShareFolder, "manager/DevAssistExtensionManager-1.9.0.zip")), bytes);
        await Assert.ThrowsAsync<InvalidOperationException>(() => provider.GetManagerStreamByVersionAsync("2.0.0"));
    }
}
