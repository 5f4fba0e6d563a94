namespace Quaravex.Mendix.DevAssist.API.ServiceAgents.Model
{
    /// <summary>
    /// Represents a DevAssist message.
    /// </summary>
    public class DevAssistMessageDto
    {
        /// <summary>
        /// Gets or sets the identifier of the message.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the file location of the message.
        /// </summary>
        public string FileLocation { get; set; }

        /// <summary>
        /// Gets or sets the application key of the message.
        /// </summary>
        public string ApplicationKey { get; set; }

        /// <summary>
        /// Gets or sets the user identifier of the message.
        /// </summary>
        public string UserId { get; set; }
    }
}
