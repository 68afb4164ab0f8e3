/*
 * Reports how many configuration entries a store holds; zero means nothing has been saved yet.
 */
namespace Albeno.Pos.Configuration
{
    internal interface IConfigurationEntryCounter
    {
        int GetCount();
    }
}
