/*
 * Describes the layout of the configuration. It gives the root element name, all subelements, the
 * attributes under a named element, and a lookup from an entry or subelement type to its
 * descriptor.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal interface IConfigurationEntryRegistry
    {
        string RootElementName { get; }
      
        IList<IPosConfigurationSubelementInfo> GetAllSubelements();

        IList<IPosConfigurationEntryInfo> GetAllAttributes(string name);

        IPosConfigurationEntryInfo GetAttribute(PosConfigurationEntryType type);

        IPosConfigurationSubelementInfo GetSubelement(PosConfigurationSubelementType type);
    }
}
