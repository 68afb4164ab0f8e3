/*
 * Supplies request identifiers as strings, one for each Generate call.
 */
namespace Albeno.StartLife.Formats
{
    public interface IRequestIdGenerator
    {
        string Generate();
    }
}
