/*
 * Fills a given configuration object from storage at a path.
 */
namespace Albeno.Pos.Configuration
{
    internal interface IPosConfigurationReader
    {
        void Read(string path, IPosConfiguration configuration);
    }
}
