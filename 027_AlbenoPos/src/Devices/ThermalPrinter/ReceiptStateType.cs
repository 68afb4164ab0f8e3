/*
 * Closed is 1, so the rest run 2 to 6 and the default value 0 matches no member.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    internal enum ReceiptStateType {
        Closed = 1,

        OpenedFiscal,

        ItemsRegistration,

        PaymentsRegistration,

        OpenedNonFiscal,

        PrintingNonFiscal


    }

}
