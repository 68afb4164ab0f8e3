/*
 * Configures a fiscal thermal printer and records its settings. Setup needs the printer
 * configuration to be an IFiscalPrinterConfiguration. It probes the printer on COM{Port} at the
 * configured baud to learn its model and returns false when no model was identified. For an
 * identified model it runs that model's setter from SetPrinterFactory. It then writes the ptr tag,
 * baud, service, paper width, training mode and protocol type into the fiscal node of the setup
 * file, closes the setup and finally sets the reconfiguration flag.
 */
using Albeno.Pos.Configuration;
using System;

namespace Albeno.Pos.Devices
{
    internal class ConfigurationSetupFiscalSrb : IConfigurationSetup
    {
        private const String file = "Albeno.Pos.setup";
        private const String selectedNode = "/setup/fiscal";
        private const String _ptr = "ptr";
        private const String _ptrTag = "TMSRB";
        private const String _baud = "baud";
        private const String _fiskalizationService = "FiskalizationService";
        private const String _thermalPrinterPaperWidth = "ThermalPrinterPaperWidth";
        private const String _trainingMode = "TrainingMode";

        private const String _protocolType = "ProtocolType";
        private const String _baseTag = "Base";
        private const String _ncrTag = "Ncr";

        private PrinterConfigurationTags configurationTags;
        private IPrinterConfiguration printer;

        internal ConfigurationSetupFiscalSrb(PrinterConfigurationTags configurationTags,
            IPrinterConfiguration printer)
        {
            this.configurationTags = configurationTags;
            this.printer = printer;
        }

        public Boolean Setup()
        {
            IFiscalPrinterConfiguration fiscalPrinter = printer as IFiscalPrinterConfiguration;

            if (fiscalPrinter == null)
                return false;

            PrinterCheckId printerCheckId = new PrinterCheckId();
            printerCheckId.CreateEscPosPrinter(String.Format("COM{0}", fiscalPrinter.Port), configurationTags.Baud);

            // A failed probe also ends here. If Open throws, the property keeps its default value
            // 0, which is Unknown. If the reset to Undefined ran but no reply was parsed, it stays
            // Undefined.
            PrinterCheckId.EscPosPrinterModelId modelId = printerCheckId.PrinterModelId;
            if (modelId == PrinterCheckId.EscPosPrinterModelId.Unknown || modelId == PrinterCheckId.EscPosPrinterModelId.Undefined)
                return false;

            ISetPrinter setPrinter = new SetPrinterFactory().Create(modelId, fiscalPrinter.Port, configurationTags.Baud);
            setPrinter.SetPrinter();

            IConfigurationAttributeSetup attributeSetup = new ConfigurationAttributeSetup(file, selectedNode);
            attributeSetup.SetAttribute(_ptr, _ptrTag);
            attributeSetup.SetAttribute(_baud, configurationTags.Baud.ToString());
            attributeSetup.SetAttribute(_fiskalizationService, configurationTags.FiskalizationService);
            attributeSetup.SetAttribute(_thermalPrinterPaperWidth, configurationTags.ThermalPrinterPaperWidth.ToString());
            attributeSetup.SetAttribute(_trainingMode, configurationTags.TrainingMode);

            // Only Ncr7199 gets the Ncr protocol tag; BirchCPQ3 and BirchA530, the only other
            // models the probe can report, get Base.
            if (modelId == PrinterCheckId.EscPosPrinterModelId.Ncr7199)
                attributeSetup.SetAttribute(_protocolType, _ncrTag);
            else
                attributeSetup.SetAttribute(_protocolType, _baseTag);

            attributeSetup.CloseSetup();

            // Reached only after every attribute is written and the setup closed, so a false
            // return never sets the flag.
            Albeno.Pos.Setup.Set(PosConfigurationSetupFlags.C_GET_RECONFIG, 1);
            return true;
        }
    }
}
