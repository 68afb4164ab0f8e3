/*
 * Returns the value converter for an entry type and a target CLR type.
 */
namespace Albeno.Pos.Configuration
{
    internal interface IPosConfigurationValueConverterFactory
    {
        IPosConfigurationValueConverter<T> Create<T>(PosConfigurationEntryType entryType);
    }
}
