namespace Quaravex.DevAssist.Extension.Manager;

public static class QuaravexApi
{
    public static string GetApiUrl()
    {
        // Base address of the extension manager API; QUARAVEX_API_URL overrides it when set.
        var configured = Environment.GetEnvironmentVariable("QUARAVEX_API_URL");
        if (!string.IsNullOrWhiteSpace(configured))
        {
            return configured;
        }

        return "https://api.devtools.example/devassist-extension-manager-api";
    }
}
