namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class FiscalReceiptManager
    {
    }
}
