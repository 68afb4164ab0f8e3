/*
 * Writes the SCO part of a POS configuration into a dictionary of text entries keyed by
 * PosConfigurationEntryType. When configuration.Sco is set, Write adds seven keys. The four ports
 * go through int converters, and the password, model and gate-exit format go through string
 * converters. Each converter is requested from the factory for its own key.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Writer of subconfigurations related to the SCO.
    /// </summary>
    class ScoSubconfigurationWriter : ISubconfigurationWriter
    {
        /// <summary>
        /// Converter factory. The type argument asked for must match each property's type: int for
        /// the ports and string for the rest.
        /// </summary>
        private readonly IPosConfigurationValueConverterFactory factory;

        public ScoSubconfigurationWriter(IPosConfigurationValueConverterFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Writes the configuration.
        /// </summary>
        /// <param name="configuration">Configuration to be written.</param>
        /// <param name="values">Dictionary containing the collection of entries to be written.</param>
        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            // With no SCO part nothing is added, so these keys are absent from the dictionary
            // rather than written as empty text.
            if (configuration.Sco != null)
            {
                // Add throws on a key that is already in the dictionary, so no other writer may
                // have added these keys to the same dictionary first.
                values.Add(PosConfigurationEntryType.PortScoMain, this.factory.Create<int>(PosConfigurationEntryType.PortScoMain).To(configuration.Sco.PortScoMain));
                values.Add(PosConfigurationEntryType.PortScoCancel, this.factory.Create<int>(PosConfigurationEntryType.PortScoCancel).To(configuration.Sco.PortScoCancel));
                values.Add(PosConfigurationEntryType.PortScoPosEvents, this.factory.Create<int>(PosConfigurationEntryType.PortScoPosEvents).To(configuration.Sco.PortScoPosEvents));
                values.Add(PosConfigurationEntryType.PortScoCancelPosEvents, this.factory.Create<int>(PosConfigurationEntryType.PortScoCancelPosEvents).To(configuration.Sco.PortScoCancelPosEvents));
                values.Add(PosConfigurationEntryType.ScoPassword, this.factory.Create<string>(PosConfigurationEntryType.ScoPassword).To(configuration.Sco.ScoPassword));
                values.Add(PosConfigurationEntryType.ScoModel, this.factory.Create<string>(PosConfigurationEntryType.ScoModel).To(configuration.Sco.ScoModel));
                values.Add(PosConfigurationEntryType.ScoBarCodeGateExitFormat, this.factory.Create<string>(PosConfigurationEntryType.ScoBarCodeGateExitFormat).To(configuration.Sco.ScoBarCodeGateExitFormat));
            }
        }
    }
}
