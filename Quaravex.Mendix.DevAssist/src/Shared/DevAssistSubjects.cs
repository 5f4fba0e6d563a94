namespace Quaravex.Mendix.DevAssist.Shared
{
    /// <summary>
    /// Defines the subject constants used in DevAssist.
    /// </summary>
    public class DevAssistSubjects
    {
        /// <summary>
        /// Const values compile into callers; changing this requires rebuilding consumers.
        /// </summary>
        public const string DevAssist = "DevAssist";
    }
}
