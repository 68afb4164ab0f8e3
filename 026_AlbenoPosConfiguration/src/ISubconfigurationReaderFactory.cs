/*
 * Returns the section reader that handles a given subelement type.
 */
namespace Albeno.Pos.Configuration
{
    internal interface ISubconfigurationReaderFactory
    {
        ISubconfigurationReader Create(PosConfigurationSubelementType type);
    }
}
