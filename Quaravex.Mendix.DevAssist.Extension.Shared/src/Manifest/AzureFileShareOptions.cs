/*
 * Settings naming an Azure file share connection, share and manifest path; all start as empty
 * strings.
 */
namespace Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest
{
    public sealed class AzureFileShareOptions
    {
        public string ConnectionString { get; set; } = string.Empty;

        public string ShareName { get; set; } = string.Empty;

        public string ManifestPath { get; set; } = string.Empty;
    }
}
