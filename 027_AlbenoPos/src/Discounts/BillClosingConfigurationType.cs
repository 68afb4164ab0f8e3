/*
 * Explicit int base; Default is 0 and Modified is implicitly 1.
 */
namespace Albeno.Pos.Discounts {
    internal enum BillClosingConfigurationType : int {
        Default = 0,
        Modified,
    }
}
