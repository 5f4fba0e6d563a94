/*
 * Reads a JSON manifest of extension builds from an Azure file share and serves the build that
 * fits a given Mendix version. Both public lookups start from GetManifestAsync, which downloads
 * and parses the manifest again on every call. SelectBestExtension then keeps the entries whose
 * version range covers the request and picks the highest extension version among them.
 * GetFileClient turns paths from the options and from manifest entries into file clients, always
 * through the one ShareClient made in the constructor.
 */
using Azure;
using Azure.Storage.Files.Shares;
using Azure.Storage.Files.Shares.Models;
using Microsoft.Extensions.Options;
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Versioning;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest
{
    public sealed class AzureFilesExtensionProviderService : IExtensionProviderService, IDisposable
    {
        private readonly AzureFileShareOptions options;
        /// <summary>
        /// Built once from the connection string and share name; every file client in this class is
        /// reached from its root directory.
        /// </summary>
        private ShareClient shareClient;

        private bool disposedValue;

        public AzureFilesExtensionProviderService(IOptions<AzureFileShareOptions> options)
        {
            this.options = options.Value;
            // Create share client from connection string and share name
            shareClient = new ShareClient(this.options.ConnectionString, this.options.ShareName);
        }

        public async Task<ExtensionManifest> GetManifestAsync(CancellationToken cancellationToken = default)
        {
            var fileClient = GetFileClient(options.ManifestPath);
            // Checking existence first turns a missing manifest into a FileNotFoundException that
            // names both the path and the share.
            Response<bool> existsResponse = await fileClient.ExistsAsync(cancellationToken);
            if (!existsResponse.Value)
            {
                throw new FileNotFoundException($"Manifest file '{options.ManifestPath}' was not found in share '{options.ShareName}'.");
            }

            Stream stream = await fileClient.OpenReadAsync(0, cancellationToken: cancellationToken);
            try
            {
                // Property names match regardless of case, so a JSON key such as
                // versionStartIncluding still fills VersionStartIncluding.
                var manifest = await JsonSerializer.DeserializeAsync<ExtensionManifest>(stream, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                }, cancellationToken);

                // A JSON document that is only the literal null deserializes to null and is
                // rejected here.
                if (manifest == null)
                    throw new InvalidOperationException("Manifest could not be deserialized.");

                return manifest;
            }
            finally
            {
                // The manifest stream is only needed for parsing, and it is released even when
                // deserialization throws.
                if (stream != null)
                    await stream.DisposeAsync();
            }
        }

        public async Task<Stream> GetExtensionStreamByMendixVersionAsync(string mendixVersion, CancellationToken cancellationToken = default)
        {
            var manifest = await GetManifestAsync(cancellationToken);
            // When no entry matches, the fallback entry has an empty ArtifactPath, so
            // GetFileClient below throws InvalidOperationException instead of
            // FileNotFoundException.
            var selectedExtension = SelectBestExtension(manifest, mendixVersion);

            var fileClient = GetFileClient(selectedExtension.ArtifactPath);
            Response<bool> existsResponse = await fileClient.ExistsAsync(cancellationToken);
            if (!existsResponse.Value)
            {
                throw new FileNotFoundException($"Extension artifact '{selectedExtension.ArtifactPath}' was not found in share '{options.ShareName}'.");
            }

            // The open stream is returned without being disposed, so the caller owns it and must
            // dispose it.
            return await fileClient.OpenReadAsync(0, cancellationToken: cancellationToken);
        }

        private ExtensionManifestEntry SelectBestExtension(ExtensionManifest manifest, string mendixVersion)
        {

            var requestedVersion = VersionParser.Parse(mendixVersion);

            var candidates = manifest.Extensions
                .Where(e =>
                {
                    var startInclusive = VersionParser.Parse(e.VersionStartIncluding);
                    var endExclusive = VersionParser.Parse(e.VersionEndExcluding);
                    // Start is inclusive and end is exclusive: with start 10.0.0 and end 11.0.0, a
                    // request for 10.0.0 is kept and one for 11.0.0 is left out.
                    return requestedVersion >= startInclusive && requestedVersion < endExclusive;
                });

            // Select extension with the highest extension version
            var bestExtension = candidates
                .OrderByDescending(e => VersionParser.Parse(e.ExtensionVersion))
                .FirstOrDefault();
           
            // The fallback can be recognised by its empty ArtifactPath and ExtensionVersion; its
            // range both starts and ends at the requested version.
            return bestExtension ?? new ExtensionManifestEntry() { VersionStartIncluding = mendixVersion, VersionEndExcluding = mendixVersion, ArtifactPath = "", ExtensionVersion = "" }; // No compatible extension found, returning empty entry.
        }

        public async Task<ExtensionManifestEntry> GetLatestAvailableVersionInformation(string mendixVersion, CancellationToken cancellationToken = default)
        {
            var manifest = await GetManifestAsync(cancellationToken);
            return SelectBestExtension(manifest, mendixVersion);
        }

        /// <summary>
        /// Walks a share-relative path segment by segment; for example "dir\\sub//file.bin" becomes
        /// "dir/sub//file.bin", which splits into dir, sub and file.bin once the empty piece is
        /// dropped.
        /// </summary>
        private ShareFileClient GetFileClient(string path)
        {
            // Normalize and split path into segments
            // Accept both "/" and "\" just in case
            var normalized = path.Replace("\\", "/");

            var segments = normalized.Split('/', StringSplitOptions.RemoveEmptyEntries);

            // A path that is empty or made only of separators leaves no segments, so there is no
            // file name to use.
            if (segments.Length == 0)
                throw new InvalidOperationException("File path is empty.");

            ShareDirectoryClient currentDir = shareClient.GetRootDirectoryClient();

            // All but last segment are directories
            for (int i = 0; i < segments.Length - 1; i++)
            {
                currentDir = currentDir.GetSubdirectoryClient(segments[i]);
            }

            // Last segment is the file
            var fileName = segments[segments.Length - 1];
            return currentDir.GetFileClient(fileName);
        }

        private void Dispose(bool disposing)
        {
            // After the first call the flag stays set, so repeated Dispose calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects)
                    shareClient = null!;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
