/*
 * A single parameterless bool query.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {

    internal interface IVatExcludedFlag {

        bool VatExcluded();

    }
}
