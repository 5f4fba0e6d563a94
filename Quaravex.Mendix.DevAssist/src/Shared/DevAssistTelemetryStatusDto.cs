namespace Quaravex.Mendix.DevAssist.Shared
{
    /// <summary>
    /// Indicates the status of a DevAssist telemetry event.
    /// </summary>
    public enum DevAssistTelemetryStatusDto
    {
        /// <summary>
        /// Indicates that the event is new.
        /// </summary>
        New,

        /// <summary>
        /// Indicates that the event is being processed.
        /// </summary>
        Busy,

        /// <summary>
        /// Indicates that the event has been processed successfully.
        /// </summary>
        Done,

        /// <summary>
        /// Indicates that the event has failed to process.
        /// </summary>
        Failed,
    }
}
