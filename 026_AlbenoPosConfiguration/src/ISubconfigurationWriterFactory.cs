/*
 * Returns the section writer that handles a given subelement type.
 */
namespace Albeno.Pos.Configuration
{
    internal interface ISubconfigurationWriterFactory
    {
        ISubconfigurationWriter Create(PosConfigurationSubelementType type);
    }
}
