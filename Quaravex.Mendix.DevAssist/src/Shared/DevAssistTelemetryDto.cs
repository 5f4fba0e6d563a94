using System;

namespace Quaravex.Mendix.DevAssist.Shared
{
    /// <summary>
    /// Data transfer object for DevAssist telemetry information.
    /// </summary>
    public class DevAssistTelemetryDto
    {
        /// <summary>
        /// Gets or sets the identifier of the user who owns this telemetry information.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the portal associated with this telemetry information.
        /// </summary>
        public int PortalId { get; set; }

        /// <summary>
        /// Gets or sets the reference identifier for this telemetry information.
        /// </summary>
        public string ReferenceId { get; set; }

        /// <summary>
        /// Gets or sets the date and time of this telemetry information.
        /// </summary>
        public DateTime MomentInTime { get; set; }

        /// <summary>
        /// Gets or sets the status of this telemetry information.
        /// </summary>
        public DevAssistTelemetryStatusDto Status { get; set; }

        /// <summary>
        /// Gets or sets the file size in bytes for this telemetry information.
        /// </summary>
        public int FileSizeInBytes { get; set; }

        /// <summary>
        /// Gets or sets the exit code for this telemetry information.
        /// </summary>
        public int? ExitCode { get; set; }
    }
}
