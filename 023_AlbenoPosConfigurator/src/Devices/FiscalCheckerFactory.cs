namespace Albeno.Pos.Configurator.Devices {
    using Albeno.Pos.Configuration;

    /// <summary>
    /// The check that runs before the fiscal detection: a thermal printer on a serial port is asked
    /// for its model (TpSerial) and that is its whole detection; any other printer goes on to the
    /// fiscal detection.
    /// </summary>
    internal class FiscalCheckerFactory {
        public FiscalChecker Create(IPrinterConfiguration printer) {
            return new FiscalChecker(printer as IThermalPrinterSerialConfiguration);
        }
    }

    internal class FiscalChecker {
        private readonly IThermalPrinterSerialConfiguration printer;

        public FiscalChecker(IThermalPrinterSerialConfiguration printer) {
            this.printer = printer;
            PrinterModelId = EscPosPrinterModelId.Undefined;
        }

        public bool StopCheck {
            get { return printer != null; }
        }

        public EscPosPrinterModelId PrinterModelId { get; private set; }

        /// <summary>
        /// The fiscal driver in use is stopped first, so the port is free for the model query.
        /// </summary>
        public Errors CheckStatus(IFiscal fiscal) {
            if (printer == null) return null;
            if (fiscal != null && fiscal.Started) fiscal.Stop();
            TpSerial serial = new TpSerial();
            Errors errors = serial.Start(new Serials.Port((uint)printer.Port, (uint)printer.BaudRate));
            PrinterModelId = serial.PrinterModelId;
            serial.Stop();
            return errors;
        }
    }
}
