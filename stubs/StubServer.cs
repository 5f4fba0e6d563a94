// Stand-in for two servers that can't be had here, on loopback only: the Azure Files share (the HEAD
// and ranged GET that ShareFileClient.ExistsAsync and OpenReadAsync send, served from share/) and the
// DevAssist extension manager API (the two routes the manager calls, run by the project's own
// AzureFilesExtensionProviderService against that share).
using Quaravex.Mendix.DevAssist.Extension.Shared.ExtensionVersioning.Manifest;

namespace Quaravex.DevAssist.Stubs;

public static class StubServer
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory
        });
        builder.Services.Configure<AzureFileShareOptions>(builder.Configuration.GetSection("ExtensionShare"));
        builder.Services.AddSingleton<AzureFilesExtensionProviderService>();

        var app = builder.Build();
        var shareRoot = Path.Combine(app.Environment.ContentRootPath, "share");

        app.MapGet("/devassist-extension-manager-api/extensions/latest",
            (string mendixVersion, AzureFilesExtensionProviderService provider, CancellationToken cancellationToken) =>
                provider.GetLatestAvailableVersionInformation(mendixVersion, cancellationToken));
        app.MapGet("/devassist-extension-manager-api/extensions/download",
            async (string mendixVersion, AzureFilesExtensionProviderService provider, CancellationToken cancellationToken) =>
                Results.Stream(await provider.GetExtensionStreamByMendixVersionAsync(mendixVersion, cancellationToken), "application/zip"));
        // Account and share route values are ignored, so every share maps to the same share/
        // folder, and no request authorization is checked in this stub, unlike Azure Files, which
        // requires a valid signature and keeps each share apart.
        app.MapMethods("/{account}/{share}/{**path}", ["HEAD", "GET"],
            context => ServeShareFileAsync(context, Path.Combine(shareRoot, (string)context.GetRouteValue("path")!)));

        return app;
    }

    private static async Task ServeShareFileAsync(HttpContext context, string file)
    {
        var response = context.Response;
        if (!File.Exists(file))
        {
            response.StatusCode = StatusCodes.Status404NotFound;
            response.Headers["x-ms-error-code"] = "ResourceNotFound";
            return;
        }

        var info = new FileInfo(file);
        response.Headers.ETag = $"\"0x{info.LastWriteTimeUtc.Ticks:X}\"";
        response.Headers.LastModified = info.LastWriteTimeUtc.ToString("R");
        response.Headers["x-ms-type"] = "File";
        if (HttpMethods.IsHead(context.Request.Method))
        {
            response.ContentLength = info.Length;
            return;
        }

        var content = await File.ReadAllBytesAsync(file, context.RequestAborted);
        long start = 0, end = content.Length - 1;
        // Only x-ms-range is read in this stub; Azure Files also honours the standard Range
        // header.
        var range = context.Request.Headers["x-ms-range"].ToString();
        if (range.StartsWith("bytes="))
        {
            var bounds = range["bytes=".Length..].Split('-');
            start = long.Parse(bounds[0]);
            end = Math.Min(long.Parse(bounds[1]), end);
            response.StatusCode = StatusCodes.Status206PartialContent;
            response.Headers.ContentRange = $"bytes {start}-{end}/{content.Length}";
        }

        response.ContentLength = end - start + 1;
        await response.Body.WriteAsync(content.AsMemory((int)start, (int)(end - start + 1)), context.RequestAborted);
    }
}
