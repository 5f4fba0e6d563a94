/*
 * Defines the JSON shape of the manager manifest and the service contract for reading it. The
 * document mirrors the extension manifest, with a schema version, a generation time and a list of
 * entries, but each entry carries only a manager version and an artifact path. The wire names are
 * fixed by JsonPropertyName, and SwaggerSchema supplies the API documentation text. The interface
 * pairs manifest lookups with methods that return artifact content as a Stream.
 */
using System.Text.Json.Serialization;
using Swashbuckle.AspNetCore.Annotations;

namespace Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest
{
    [SwaggerSchema(
        Description = "Manifest describing available DevAssist extension managers.")]
    public class ManagerManifest
    {
        [SwaggerSchema(
            Description = "Version of the manifest schema used to interpret this document.")]
        [JsonPropertyName("schemaVersion")]
        public int SchemaVersion { get; set; }

        [SwaggerSchema(
            Description = "Timestamp indicating when the manifest was generated.",
            Format = "date-time")]
        [JsonPropertyName("generatedAt")]
        public DateTimeOffset GeneratedAt { get; set; }

        [SwaggerSchema(
            Description = "Collection of manager entries describing which DevAssist extension manager versions are available.")]
        [JsonPropertyName("managers")]
        public List<ManagerManifestEntry> Managers { get; set; } = new();
    }

    [SwaggerSchema(
        Description = "Manifest entry representing a DevAssist Extension Manager version artifact executable / msi.")]
    public class ManagerManifestEntry
    {
        [SwaggerSchema(
            Description = "Version of the DevAssist extension manager that should be installed.")]
        [JsonPropertyName("managerVersion")]
        public string ManagerVersion { get; set; } = string.Empty;

        [SwaggerSchema(
            Description = "Relative path to the extension manager artifact that should be downloaded.")]
        [JsonPropertyName("artifactPath")]
        public string ArtifactPath { get; set; } = string.Empty;
    }

    /// <summary>
    /// GetLatestManagerVersionAsync returns a nullable entry, so callers must handle the case where
    /// no manager is found.
    /// </summary>
    public interface IManagerProviderService
    {
        Task<ManagerManifest> GetManagerManifestAsync(
            CancellationToken cancellationToken = default);

        Task<ManagerManifestEntry?> GetLatestManagerVersionAsync(
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Looks up the artifact by the ManagerVersion string rather than by a manifest entry
        /// object.
        /// </summary>
        Task<Stream> GetManagerStreamByVersionAsync(
            string managerVersion,
            CancellationToken cancellationToken = default);

        Task<Stream> GetLatestManagerStreamAsync(
            CancellationToken cancellationToken = default);
    }
}
