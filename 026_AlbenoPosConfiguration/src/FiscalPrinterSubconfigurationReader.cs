/*
 * Builds the Printer section of a configuration from the flat key-to-text map. Read first looks up
 * the printer kind in the printer registry, using the text under PrinterName, and hands the map to
 * one of three builders. Each builder asks the configuration factory for a fresh printer object of
 * its kind and assigns it to configuration.Printer. It then walks every entry and converts only
 * the keys that kind uses; all other keys fall through the switch. So the kind depends on the
 * registry, not on which keys the map holds.
 */
using System;
using System.Collections.Generic;


namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// FiscalPrinterSubconfigurationReader
    /// </summary>
    class FiscalPrinterSubconfigurationReader : ISubconfigurationReader
    {
        /// <summary>
        /// The registry decides the printer kind from a name, configurationFactory makes the empty
        /// section objects, and converterFactory turns each stored string into a typed value.
        /// </summary>
        private readonly IPrinterRegistry registry;
        private readonly IPosConfigurationFactory configurationFactory;
        private readonly IPosConfigurationValueConverterFactory converterFactory;

        public FiscalPrinterSubconfigurationReader(IPrinterRegistry registry, IPosConfigurationFactory configurationFactory, IPosConfigurationValueConverterFactory converterFactory)
        {
            this.registry = registry;
            this.configurationFactory = configurationFactory;
            this.converterFactory = converterFactory;
        }

        #region ISubconfigurationReader Members

        public void Read(IDictionary<PosConfigurationEntryType, string> values, IPosConfiguration configuration)
        {
            // PrinterName must be in the map; the indexer throws when it is missing, before any
            // printer object is created.
            PrinterType type = this.registry.GetPrinterType(values[PosConfigurationEntryType.PrinterName]);

            // At most one of the three branches runs. For any other kind, Printer is left as it
            // was, which on a new PosConfiguration is the default fiscal printer object.
            if (type == PrinterType.Fiscal)
            {
                this.ReadFiscal(values, configuration);
            }

            if (type == PrinterType.Thermal)
            {
                this.ReadThermal(values, configuration);
            }

            if (type == PrinterType.ThermalSerial)
            {
                this.ReadThermalSerial(values, configuration);
            }
        }

        #endregion

        /// <summary>
        /// Replaces Printer with a new fiscal printer object, so values from an earlier read are
        /// not carried over. Name, baud rate and port come from their keys; a key absent from the
        /// map leaves that property as the factory created it.
        /// </summary>
        private void ReadFiscal(IEnumerable<KeyValuePair<PosConfigurationEntryType, string>> values, IPosConfiguration configuration)
        {
            configuration.Printer = this.configurationFactory.CreateFiscalPrinter();

            IFiscalPrinterConfiguration printerConfiguration = configuration.Printer as IFiscalPrinterConfiguration;

            foreach (KeyValuePair<PosConfigurationEntryType, string> pair in values)
            {
                switch (pair.Key)
                {
                    case PosConfigurationEntryType.PrinterName:
                        printerConfiguration.Name = this.converterFactory.Create<String>(pair.Key).From(pair.Value);
                        break;
                    case PosConfigurationEntryType.PrinterBaudRate:
                        printerConfiguration.BaudRate = this.converterFactory.Create<Int32>(pair.Key).From(pair.Value);
                        break;
                    case PosConfigurationEntryType.PrinterPort:
                        printerConfiguration.Port = this.converterFactory.Create<Int32>(pair.Key).From(pair.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Thermal printers here have no baud rate or port. They keep a name, a path, an optional
        /// customer display and a fiscalization service name.
        /// </summary>
        private void ReadThermal(IEnumerable<KeyValuePair<PosConfigurationEntryType, string>> values, IPosConfiguration configuration)
        {
            configuration.Printer = this.configurationFactory.CreateThermalPrinter();

            IThermalPrinterConfiguration printerConfiguration = configuration.Printer as IThermalPrinterConfiguration;

            foreach (KeyValuePair<PosConfigurationEntryType, string> pair in values)
            {
                switch (pair.Key)
                {
                    case PosConfigurationEntryType.PrinterName:
                        printerConfiguration.Name = this.converterFactory.Create<String>(pair.Key).From(pair.Value);
                        break;
                    case PosConfigurationEntryType.PrinterPath:
                        printerConfiguration.Path = this.converterFactory.Create<String>(pair.Key).From(pair.Value);
                        break;
                    case PosConfigurationEntryType.PrinterDisplayPort:
                        // An empty display port means no display: no Display object is created,
                        // and Display keeps the value the factory gave it. Any non-empty text,
                        // such as "3", creates a display and sets its port to 3 through the
                        // integer converter.
                        if (pair.Value != String.Empty)
                        {
                            printerConfiguration.Display = this.configurationFactory.CreateDisplay();
                            printerConfiguration.Display.Port = this.converterFactory.Create<Int32>(pair.Key).From(pair.Value);
                        }
                        break;
                    case PosConfigurationEntryType.FiskalizationService:
                        printerConfiguration.FiskalizationService = this.converterFactory.Create<String>(pair.Key).From(pair.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Combines both other sets: the fiscal printer's baud rate and port, and the thermal
        /// printer's display and fiscalization service. It adds paper width, training mode and
        /// protocol type, each converted to its own enum or integer type.
        /// </summary>
        private void ReadThermalSerial(IEnumerable<KeyValuePair<PosConfigurationEntryType, string>> values, IPosConfiguration configuration)
        {
            configuration.Printer = this.configurationFactory.CreateThermalPrinterSerial();

            IThermalPrinterSerialConfiguration printerConfiguration = configuration.Printer as IThermalPrinterSerialConfiguration;

            foreach (KeyValuePair<PosConfigurationEntryType, string> pair in values)
            {
                switch (pair.Key)
                {
                    case PosConfigurationEntryType.PrinterName:
                        printerConfiguration.Name = this.converterFactory.Create<String>(pair.Key).From(pair.Value);
                        break;
                    case PosConfigurationEntryType.PrinterBaudRate:
                        printerConfiguration.BaudRate = this.converterFactory.Create<Int32>(pair.Key).From(pair.Value);
                        break;
                    case PosConfigurationEntryType.PrinterPort:
                        printerConfiguration.Port = this.converterFactory.Create<Int32>(pair.Key).From(pair.Value);
                        break;
                    case PosConfigurationEntryType.PrinterDisplayPort:
                        // Same rule as for thermal printers: an empty port skips the display.
                        if (pair.Value != String.Empty)
                        {
                            printerConfiguration.Display = this.configurationFactory.CreateDisplay();
                            printerConfiguration.Display.Port = this.converterFactory.Create<Int32>(pair.Key).From(pair.Value);
                        }
                        break;
                    case PosConfigurationEntryType.FiskalizationService:
                        printerConfiguration.FiskalizationService = this.converterFactory.Create<String>(pair.Key).From(pair.Value);
                        break;
                    case PosConfigurationEntryType.ThermalPrinterPaperWidth:
                        printerConfiguration.PaperWidth = this.converterFactory.Create<ThermalPrinterPaperWidth>(pair.Key).From(pair.Value);
                        break;
                    case PosConfigurationEntryType.TrainingMode:
                        printerConfiguration.TrainingMode = this.converterFactory.Create<Int32>(pair.Key).From(pair.Value);
                        break;
                    case PosConfigurationEntryType.ProtocolType:
                        printerConfiguration.ProtocolType = this.converterFactory.Create<ProtocolType>(pair.Key).From(pair.Value);
                        break;
                }
            }
        }
    }
}
