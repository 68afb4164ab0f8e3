/*
 * Validates initialization and reports the outcome as Errors.
 */
namespace Albeno.Pos.Devices {

    internal interface IThermalPrinterSerialFiscalizatior {

        Errors ValidateInitialization();

    }
}
