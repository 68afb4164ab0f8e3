/*
 * Exposes a Message string and creates an INonFiscalPrintManager, whose PrintSlip yields the slip
 * lines.
 */
namespace Albeno.Pos.Devices {
    internal interface ILastTransactionDataSlipGenerator {
        string Message { get; }
        INonFiscalPrintManager SlipPrintManager();
    }
}
