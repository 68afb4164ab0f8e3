namespace Albeno.Pos.Configurator.Devices.ThermalPrinter {
    /// <summary>
    /// Where the printer stands in a receipt; StateManager allows the moves between them.
    /// </summary>
    internal enum ReceiptStateType {
        Closed,
        OpenedFiscal,
        ItemsRegistration,
        PaymentsRegistration,
        OpenedNonFiscal,
        PrintingNonFiscal
    }
}
