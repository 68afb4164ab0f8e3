namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Response status type.
    /// </summary>
    public enum CommandResponseStatusType
    {
        /// <summary>
        /// Success.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Rejected.
        /// </summary>
        Rejected = 1,

        /// <summary>
        /// Nonexistent response from the terminal. Functionality can be continued.
        /// </summary>
        Timeout = 2
    }
}
