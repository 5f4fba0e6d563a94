/*
 * Carries a DevAssist status string, one of three constants, starting as BUSY.
 */
namespace Quaravex.Mendix.DevAssist.Extension.Shared;

public class DevAssistStatusDto
{
    public const string StatusBusy = "BUSY";

    public const string StatusReady = "READY";

    public const string StatusError = "ERROR";

    public string Status { get; set; } = StatusBusy;
}
