/*
 * Read-only bundle exposing a Host, an IDisplay, an IReceiptFormatter and two boolean flags; it
 * has no setters.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Displays.Ocd.Client;
    using Albeno.Pos.Devices.ThermalPrinter;
    using Albeno.Pos.Hosts;

    internal interface IFiscalInitializator {

        Host Host { get; }

        bool TrainingMode { get; }
        IDisplay Display { get; }
        IReceiptFormatter ReceiptFormatter { get; }
        bool BarCodeGateAlignCenter { get; }

    }
}
