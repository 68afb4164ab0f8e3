/*
 * A single member, PaymentsByGroupId, which is 0 and so also the default.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {

    internal enum ItemHelperType {
        PaymentsByGroupId,
    }

}
