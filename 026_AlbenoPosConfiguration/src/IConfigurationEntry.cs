/*
 * One stored configuration setting: its domain, its name and its string value.
 */
namespace Albeno.Pos.Configuration
{
    internal interface IConfigurationEntry
    {
        ConfigurationDomainType Domain { get; set; }
        
        string Name { get; set; }

        string Value { get; set; }
    }
}
