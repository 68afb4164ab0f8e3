namespace PririDex
{
    /// <summary>
    /// Represents the response message, which was received from administrative command.
    /// </summary>
    public class AdministrativeResponse : IAdministrativeResponse
    {
        /// <summary>
        /// Status of the command response.
        /// </summary>
        public CommandResponseStatusType ResponseStatusType { get; set; }
    }
}
