namespace Albeno.Pos.Devices.ThermalPrinter {
    #region Using Directives

    using System.Globalization;
    using Albeno.Displays.Ocd.Client;
    using Albeno.Pos.Configuration;

    #endregion

    /// <summary>
    /// Builds the on-line fiscalizing thermal printer (NCR7199) that Master starts for PosPrinterType.Thermal.
    /// </summary>
    internal class ThermalPrinterFactory {
        #region Methods

        public IFiscal Create(IPosConfiguration configuration, Hosts.Host host, IOnLineFiscalize fiscalize) {
            StateManager stateManager = new StateManager();
            IFormatter formatter = new Formatter(20, 42);
            IByteSequences sequences = new Tm88ByteSequences();
            IReceiptFormatter receiptFormatter = new ReceiptFormatter(formatter, ReceiptFormatSectionType.FiscalMNE, new CultureInfo(host.GetCompany.Lcid));

            // A display with a port of its own is driven directly; one without a port hangs on the printer.
            Albeno.Pos.Configuration.IDisplayConfiguration displayConfiguration = ((IThermalPrinterConfiguration)configuration.Printer).Display;
            IDisplay display = null;
            if (displayConfiguration != null && displayConfiguration.Port > 0) {
                Albeno.Displays.Ocd.Client.IDisplayConfiguration serial = new DisplayConfiguration();
                serial.DisplayType = DisplayType.Serial;
                serial.PortName = string.Format("COM{0}", displayConfiguration.Port);
                serial.BaudRate = 9600;
                try {
                    display = new DisplayFactory().Create(serial);
                } catch {
                    display = null;
                }
            }

            return new NCR7199(configuration, host, stateManager, sequences, receiptFormatter, formatter, display, fiscalize,
                displayConfiguration != null && displayConfiguration.Port <= 0);
        }

        #endregion
    }
}
