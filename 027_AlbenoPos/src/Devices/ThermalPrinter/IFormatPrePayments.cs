/*
 * Formats PrePayments into a string, the same signature IReceiptFormatter declares.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    internal interface IFormatPrePayments {
        string FormatPrePayments(PrePayments prePayments);
    }
}
