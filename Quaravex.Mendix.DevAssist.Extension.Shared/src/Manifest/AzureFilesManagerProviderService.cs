/*
 * Reads a JSON manifest of manager builds from an Azure file share and opens a stream for either a
 * requested build or the newest one. Every public method starts by downloading and parsing the
 * manifest again through GetManagerManifestAsync, with no caching between calls. The newest build
 * is found by comparing parsed ManagerVersion values, while a requested build is matched on its
 * exact string. Both paths then check that the artifact exists before opening it through the
 * shared ShareClient.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Azure;
using Azure.Storage.Files.Shares;
using System.IO;
using System.Text.Json;
using Microsoft.Extensions.Options;
using Azure.Storage.Files.Shares.Models;
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Versioning;

namespace Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest
{
    public sealed class AzureFilesManagerProviderService : IManagerProviderService, IDisposable
    {
        private readonly AzureFileShareOptions options;
        /// <summary>
        /// Created once in the constructor and reused by GetFileClient for every path.
        /// </summary>
        private ShareClient shareClient;
        private bool disposedValue;

        public AzureFilesManagerProviderService(IOptions<AzureFileShareOptions> options)
        {
            this.options = options.Value;
            shareClient = new ShareClient(this.options.ConnectionString, this.options.ShareName);
        }

        public async Task<ManagerManifest> GetManagerManifestAsync(CancellationToken cancellationToken = default)
        {
            var fileClient = GetFileClient(options.ManifestPath);
            // A missing manifest becomes a FileNotFoundException carrying the path and share name,
            // so the failure does not surface later at the read.
            Response<bool> existsResponse = await fileClient.ExistsAsync(cancellationToken);
            if (!existsResponse.Value)
            {
                throw new FileNotFoundException($"Manager manifest file '{options.ManifestPath}' was not found in share '{options.ShareName}'.");
            }

            Stream stream = await fileClient.OpenReadAsync(0, cancellationToken: cancellationToken);
            try
            {
                // Case-insensitive names let JSON keys in any casing bind, and a document that is
                // only the literal null yields null, which is rejected below.
                var manifest = await JsonSerializer.DeserializeAsync<ManagerManifest>(stream, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                }, cancellationToken);

                if (manifest == null)
                    throw new InvalidOperationException("Manager manifest could not be deserialized.");

                return manifest;
            }
            finally
            {
                // The stream is released in every case, since the parsed manifest no longer needs
                // it.
                if (stream != null)
                    await stream.DisposeAsync();
            }
        }

        public async Task<ManagerManifestEntry?> GetLatestManagerVersionAsync(CancellationToken cancellationToken = default)
        {
            var manifest = await GetManagerManifestAsync(cancellationToken);

            // A manifest without a Managers list, or with an empty one, gives null rather than an
            // exception; GetLatestManagerStreamAsync turns that null into an
            // InvalidOperationException.
            if (manifest.Managers == null || manifest.Managers.Count == 0)
            {
                return null;
            }

            // The highest parsed version wins, and because OrderByDescending is stable, among
            // entries that parse as equal the one listed first is returned.
            return manifest.Managers
                .OrderByDescending(e => VersionParser.Parse(e.ManagerVersion))
                .FirstOrDefault();
        }

        public async Task<Stream> GetManagerStreamByVersionAsync(string managerVersion, CancellationToken cancellationToken = default)
        {
            var manifest = await GetManagerManifestAsync(cancellationToken);

            // Matching is on the raw string with case ignored, not on parsed versions, so a
            // request for "1.2" does not find an entry listed as "1.2.0".
            var selected = manifest.Managers.FirstOrDefault(e => e.ManagerVersion.Equals(managerVersion, StringComparison.OrdinalIgnoreCase));

            if (selected == null)
            {
                throw new InvalidOperationException($"Manager version '{managerVersion}' was not found in the manifest.");
            }

            var fileClient = GetFileClient(selected.ArtifactPath);
            Response<bool> existsResponse = await fileClient.ExistsAsync(cancellationToken);
            if (!existsResponse.Value)
            {
                throw new FileNotFoundException($"Manager artifact '{selected.ArtifactPath}' was not found in share '{options.ShareName}'.");
            }

            // The caller owns the returned stream and must dispose it.
            return await fileClient.OpenReadAsync(0, cancellationToken: cancellationToken);
        }

        public async Task<Stream> GetLatestManagerStreamAsync(CancellationToken cancellationToken = default)
        {
            // The manifest is downloaded only once here, and the artifact path is taken straight
            // from the chosen entry without a second lookup.
            var latest = await GetLatestManagerVersionAsync(cancellationToken);

            if (latest == null)
            {
                throw new InvalidOperationException("No manager versions found in the manifest.");
            }

            var fileClient = GetFileClient(latest.ArtifactPath);
            Response<bool> existsResponse = await fileClient.ExistsAsync(cancellationToken);
            if (!existsResponse.Value)
            {
                throw new FileNotFoundException($"Manager artifact '{latest.ArtifactPath}' was not found in share '{options.ShareName}'.");
            }

            return await fileClient.OpenReadAsync(0, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Splits a share-relative path on either kind of slash, treating each leading segment as a
        /// subdirectory and the last one as the file name; for example "a\\b//c.zip" gives
        /// directories a and b and the file c.zip.
        /// </summary>
        private ShareFileClient GetFileClient(string path)
        {
            var normalized = path.Replace("\\", "/");
            var segments = normalized.Split('/', StringSplitOptions.RemoveEmptyEntries);

            if (segments.Length == 0)
                throw new InvalidOperationException("File path is empty.");

            ShareDirectoryClient currentDir = shareClient.GetRootDirectoryClient();

            for (int i = 0; i < segments.Length - 1; i++)
            {
                currentDir = currentDir.GetSubdirectoryClient(segments[i]);
            }

            var fileName = segments[segments.Length - 1];
            return currentDir.GetFileClient(fileName);
        }

        private void Dispose(bool disposing)
        {
            // Only the flag is set, so after the first call any further calls change nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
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
