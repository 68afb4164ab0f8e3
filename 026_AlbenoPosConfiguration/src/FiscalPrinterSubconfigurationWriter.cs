/*
 * Turns the Printer section back into flat text entries, mirroring the printer subconfiguration
 * reader. Write asks the printer registry for the kind of the current printer by its name and
 * dispatches to one writer per kind. Each writer casts Printer to the interface of that kind. If
 * the cast succeeds, it adds one entry per setting, converted to text by a converter chosen by
 * entry key and value type. Optional parts are skipped rather than written empty.
 */
using System;
using System.Collections.Generic;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// FiscalPrinterSubconfigurationWriter
    /// </summary>
    class FiscalPrinterSubconfigurationWriter : ISubconfigurationWriter
    {
        private readonly IPrinterRegistry registry;
        private readonly IPosConfigurationValueConverterFactory factory;

        public FiscalPrinterSubconfigurationWriter(IPrinterRegistry registry, IPosConfigurationValueConverterFactory factory)
        {
            this.registry = registry;
            this.factory = factory;
        }

        #region ISubconfigurationWriter Members

        public void Write(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            // Printer must not be null; a new PosConfiguration always starts with one. A kind
            // other than the three handled adds nothing to the map.
            PrinterType type = this.registry.GetPrinterType(configuration.Printer.Name);

            if (type == PrinterType.Fiscal)
            {
                this.WriteFiscal(configuration, values);
            }

            if (type == PrinterType.Thermal)
            {
                this.WriteThermal(configuration, values);
            }

            if (type == PrinterType.ThermalSerial)
            {
                this.WriteThermalSerial(configuration, values);
            }
        }

        #endregion

        private void WriteFiscal(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            // When the object's type disagrees with the kind the registry gives for its name, the
            // as-cast yields null and no printer entries are written.
            IFiscalPrinterConfiguration printerConfiguration = configuration.Printer as IFiscalPrinterConfiguration;

            if (printerConfiguration != null)
            {
                // Add throws on a duplicate key, so the map must not already hold any printer key.
                values.Add(PosConfigurationEntryType.PrinterName, this.factory.Create<String>(PosConfigurationEntryType.PrinterName).To(printerConfiguration.Name));
                values.Add(PosConfigurationEntryType.PrinterBaudRate, this.factory.Create<Int32>(PosConfigurationEntryType.PrinterBaudRate).To(printerConfiguration.BaudRate));
                values.Add(PosConfigurationEntryType.PrinterPort, this.factory.Create<Int32>(PosConfigurationEntryType.PrinterPort).To(printerConfiguration.Port));
            }
        }

        private void WriteThermal(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            IThermalPrinterConfiguration printerConfiguration = configuration.Printer as IThermalPrinterConfiguration;

            if (printerConfiguration != null)
            {
                values.Add(PosConfigurationEntryType.PrinterName, this.factory.Create<String>(PosConfigurationEntryType.PrinterName).To(printerConfiguration.Name));
                values.Add(PosConfigurationEntryType.PrinterPath, this.factory.Create<String>(PosConfigurationEntryType.PrinterPath).To(printerConfiguration.Path));
                // A null or empty fiscalization service is left out; on reading, the absent key
                // leaves the property as the factory set it.
                if (!String.IsNullOrEmpty(printerConfiguration.FiskalizationService))
                {
                    values.Add(PosConfigurationEntryType.FiskalizationService, this.factory.Create<String>(PosConfigurationEntryType.FiskalizationService).To(printerConfiguration.FiskalizationService));
                }
                // The display port is written only when a display exists. On reading back, a
                // missing port entry creates no display, so a printer without a display comes back
                // without one.
                if (printerConfiguration.Display != null)
                {
                    values.Add(PosConfigurationEntryType.PrinterDisplayPort, this.factory.Create<Int32>(PosConfigurationEntryType.PrinterDisplayPort).To(printerConfiguration.Display.Port));
                }
            }
        }

        private void WriteThermalSerial(IPosConfiguration configuration, IDictionary<PosConfigurationEntryType, string> values)
        {
            IThermalPrinterSerialConfiguration printerConfiguration = configuration.Printer as IThermalPrinterSerialConfiguration;

            if (printerConfiguration != null)
            {
                values.Add(PosConfigurationEntryType.PrinterName, this.factory.Create<String>(PosConfigurationEntryType.PrinterName).To(printerConfiguration.Name));
                values.Add(PosConfigurationEntryType.PrinterBaudRate, this.factory.Create<Int32>(PosConfigurationEntryType.PrinterBaudRate).To(printerConfiguration.BaudRate));
                values.Add(PosConfigurationEntryType.PrinterPort, this.factory.Create<Int32>(PosConfigurationEntryType.PrinterPort).To(printerConfiguration.Port));
                if (!String.IsNullOrEmpty(printerConfiguration.FiskalizationService))
                {
                    values.Add(PosConfigurationEntryType.FiskalizationService, this.factory.Create<String>(PosConfigurationEntryType.FiskalizationService).To(printerConfiguration.FiskalizationService));
                }
                // Paper width, training mode and protocol type are always written, even at their
                // default values.
                values.Add(PosConfigurationEntryType.ThermalPrinterPaperWidth, this.factory.Create<ThermalPrinterPaperWidth>(PosConfigurationEntryType.ThermalPrinterPaperWidth).To(printerConfiguration.PaperWidth));
                values.Add(PosConfigurationEntryType.TrainingMode, this.factory.Create<Int32>(PosConfigurationEntryType.TrainingMode).To(printerConfiguration.TrainingMode));
                values.Add(PosConfigurationEntryType.ProtocolType, this.factory.Create<ProtocolType>(PosConfigurationEntryType.ProtocolType).To(printerConfiguration.ProtocolType));
                // Same display rule as for plain thermal printers.
                if (printerConfiguration.Display != null)
                {
                    values.Add(PosConfigurationEntryType.PrinterDisplayPort, this.factory.Create<Int32>(PosConfigurationEntryType.PrinterDisplayPort).To(printerConfiguration.Display.Port));
                }
            }
        }
    }
}
