using System.Net.Http.Json;
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest;

namespace Quaravex.DevAssist.Extension.Manager.Services;

/// <summary>
/// Client of the extension manager API at QuaravexApi.GetApiUrl().
/// </summary>
public sealed class ExtensionApiClient : IDisposable
{
    private readonly HttpClient httpClient = new();

    public string ApiUrl => QuaravexApi.GetApiUrl().TrimEnd('/');

    /// <summary>
    /// The latest compatible extension; its ExtensionVersion is empty when none fits.
    /// </summary>
    public async Task<ExtensionManifestEntry> GetLatestAsync(string mendixVersion, CancellationToken cancellationToken = default) =>
        await httpClient.GetFromJsonAsync<ExtensionManifestEntry>(Route("latest", mendixVersion), cancellationToken)
        ?? new ExtensionManifestEntry();

    /// <summary>
    /// The artifact zip of the latest compatible extension; the caller disposes it.
    /// </summary>
    public async Task<Stream> DownloadAsync(string mendixVersion, CancellationToken cancellationToken = default)
    {
        var response = await httpClient.GetAsync(Route("download", mendixVersion), HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStreamAsync(cancellationToken);
    }

    public void Dispose() => httpClient.Dispose();

    private string Route(string action, string mendixVersion) =>
        $"{ApiUrl}/extensions/{action}?mendixVersion={Uri.EscapeDataString(mendixVersion)}";
}
