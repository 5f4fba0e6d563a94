/*
 * Defines the JSON shape of the extension manifest: a schema version, a generation time and a list
 * of entries, each mapping a half-open Studio Pro version range to an extension version and an
 * artifact path. JsonPropertyName fixes the camelCase wire names whatever naming policy the
 * serializer uses, and the SwaggerSchema attributes supply the API documentation text.
 * ExtensionResolver reads VersionStartIncluding, VersionEndExcluding and ExtensionVersion through
 * VersionParser, so these strings must be dotted integer versions.
 */
using System.Text.Json.Serialization;
using Swashbuckle.AspNetCore.Annotations;

namespace Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest
{
    [SwaggerSchema(
    Description = "Manifest describing available DevAssist extensions and the Mendix Studio Pro version ranges they support.")]
    public sealed class ExtensionManifest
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
            Description = "Collection of extension manifest entries defining which extension version should be used for specific Mendix Studio Pro versions.")]
        [JsonPropertyName("extensions")]
        public List<ExtensionManifestEntry> Extensions { get; set; } = new();
    }

    [SwaggerSchema(
    Description = "Manifest entry mapping a Mendix Studio Pro version range to a DevAssist extension artifact.")]
    public sealed class ExtensionManifestEntry
    {
        [SwaggerSchema(
            Description = "Minimum Mendix Studio Pro version for which this extension applies (inclusive).")]
        [JsonPropertyName("versionStartIncluding")]
        public string VersionStartIncluding { get; set; } = string.Empty;

        [SwaggerSchema(
            Description = "Upper bound of the Mendix Studio Pro version range (exclusive).")]
        [JsonPropertyName("versionEndExcluding")]
        public string VersionEndExcluding { get; set; } = string.Empty;

        [SwaggerSchema(
            Description = "Version of the DevAssist extension that should be installed.")]
        [JsonPropertyName("extensionVersion")]
        public string ExtensionVersion { get; set; } = string.Empty;

        [SwaggerSchema(
            Description = "Relative path to the extension artifact that should be downloaded.")]
        [JsonPropertyName("artifactPath")]
        public string ArtifactPath { get; set; } = string.Empty;
    }
}
