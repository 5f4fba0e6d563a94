namespace Quaravex.DevAssist.Extension.Manager;

public static class QuaravexApi
{
    public static string GetApiUrl()
    {
        // Base address of the extension manager API, returned as a fixed string.
        return "https://api.devtools.example/devassist-extension-manager-api";
    }
}
