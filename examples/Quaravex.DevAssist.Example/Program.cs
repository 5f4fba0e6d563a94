// Example: against the running stand-in share (dotnet run --project stubs), prints the DevAssist
// extension that ExtensionResolver picks for the Mendix version given on the command line, and the
// latest extension manager, whose artifact it downloads by both routes and reports by size.
using Microsoft.Extensions.Options;
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest;
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Resolution;

const string ConnectionString = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey=c3R1Yg==;FileEndpoint=http://127.0.0.1:5180/devstoreaccount1";

if (args.Length != 1)
{
    Console.Error.WriteLine("Usage: dotnet run --project examples/Quaravex.DevAssist.Example -- <Mendix version>");
    return 1;
}

var mendixVersion = args[0];
IOptions<AzureFileShareOptions> Share(string manifestPath) => Options.Create(new AzureFileShareOptions
{
    ConnectionString = ConnectionString,
    ShareName = "devassist",
    ManifestPath = manifestPath
});

using var extensions = new AzureFilesExtensionProviderService(Share("extensions/manifest.json"));
var entry = new ExtensionResolver().ResolveHighestCompatible(mendixVersion, await extensions.GetManifestAsync());
Console.WriteLine(entry is null
    ? $"Mendix {mendixVersion}: no compatible DevAssist extension"
    : $"Mendix {mendixVersion}: DevAssist {entry.ExtensionVersion} ({entry.ArtifactPath}, for {entry.VersionStartIncluding} up to {entry.VersionEndExcluding})");

using var managers = new AzureFilesManagerProviderService(Share("manager/manifest.json"));
var latest = await managers.GetLatestManagerVersionAsync();
if (latest is null)
{
    Console.WriteLine("No extension manager is published.");
    return 0;
}

await using var latestStream = await managers.GetLatestManagerStreamAsync();
await using var versionStream = await managers.GetManagerStreamByVersionAsync(latest.ManagerVersion);
Console.WriteLine($"Latest extension manager: {latest.ManagerVersion} ({latest.ArtifactPath}), " +
    $"{await SizeAsync(latestStream)} bytes as latest, {await SizeAsync(versionStream)} bytes by version");
return 0;

static async Task<long> SizeAsync(Stream stream)
{
    var copy = new MemoryStream();
    await stream.CopyToAsync(copy);
    return copy.Length;
}
