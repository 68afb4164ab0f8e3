namespace Albeno.Pos.Configurator.Devices {
    /// <summary>
    /// A printer that reports which model it is.
    /// </summary>
    internal interface IPrinterModel {
        EscPosPrinterModelId PrinterModelId { get; }
    }
}
