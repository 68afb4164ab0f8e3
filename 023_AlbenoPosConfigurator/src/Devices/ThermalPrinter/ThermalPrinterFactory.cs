/*
 * Builds a ThermalPrinter from new parts: a StateManager, a Formatter(20, 42), Tm88ByteSequences
 * and a ReceiptFormatter that shares that same formatter. Each Create call returns an independent
 * printer.
 */
namespace Albeno.Pos.Configurator.Devices.ThermalPrinter {
    #region Using Directives

    using Albeno.Pos.Configuration;

    #endregion

    internal class ThermalPrinterFactory {
        #region Methods

        public IFiscal Create(IPosConfiguration configuration) {
            StateManager stateManager = new StateManager();
            IFormatter formatter = new Formatter(20, 42);
            IByteSequences sequences = new Tm88ByteSequences();
            IReceiptFormatter receiptFormatter = new ReceiptFormatter(formatter);

            return new ThermalPrinter(configuration, stateManager, sequences, receiptFormatter, formatter);
        }

        #endregion
    }
}
