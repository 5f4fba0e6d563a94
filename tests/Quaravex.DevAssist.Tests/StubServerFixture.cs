/*
 * Starts the stub share and API on its own loopback port once for the "stub server" collection and
 * stops it after the collection's last test. Share builds provider options whose connection string
 * leads back to this server.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Options;
using Quaravex.DevAssist.Stubs;
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest;

namespace Quaravex.DevAssist.Tests;

/// <summary>
/// Runs the stand-in share and API (stubs/) on its own loopback port for the tests that need it.
/// </summary>
public sealed class StubServerFixture : IAsyncLifetime
{
    public const string Address = "http://127.0.0.1:5181";
    public const string ApiUrl = Address + "/devassist-extension-manager-api";
    /// <summary>
    /// The FileEndpoint is this server's address, so provider requests reach the stub's share route
    /// as account devstoreaccount1.
    /// </summary>
    private const string ConnectionString = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey=c3R1Yg==;FileEndpoint=" + Address + "/devstoreaccount1";

    /// <summary>
    /// The command-line values give the server's own provider the same connection string, and
    /// logging is reduced to warnings.
    /// </summary>
    private readonly WebApplication server = StubServer.Build(
        ["--urls", Address, "--ExtensionShare:ConnectionString", ConnectionString, "--Logging:LogLevel:Default", "Warning"]);

    public static string ShareFolder => Path.Combine(AppContext.BaseDirectory, "share");

    public static IOptions<AzureFileShareOptions> Share(string manifestPath) => Options.Create(new AzureFileShareOptions
    {
        ConnectionString = ConnectionString,
        ShareName = "devassist",
        ManifestPath = manifestPath
    });

    /// <summary>
    /// xUnit awaits this before the first test of the collection, so every test finds the server
    /// listening.
    /// </summary>
    public Task InitializeAsync() => server.StartAsync();

    public async Task DisposeAsync() => await server.DisposeAsync();
}

[CollectionDefinition("stub server")]
public class StubServerCollection : ICollectionFixture<StubServerFixture>
{
}
