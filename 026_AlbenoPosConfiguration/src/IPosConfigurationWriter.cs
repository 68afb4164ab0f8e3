/*
 * Stores a configuration object to storage at the given path.
 */
namespace Albeno.Pos.Configuration
{
    internal interface IPosConfigurationWriter
    {
        void Write(string path, IPosConfiguration configuration);
    }
}
