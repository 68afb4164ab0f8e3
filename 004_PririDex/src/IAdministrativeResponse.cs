/*
 * Result of an administrative command such as day closing, reduced to its status.
 */
namespace PririDex
{
    public interface IAdministrativeResponse
    {
        CommandResponseStatusType ResponseStatusType { get; set; }
    }
}
