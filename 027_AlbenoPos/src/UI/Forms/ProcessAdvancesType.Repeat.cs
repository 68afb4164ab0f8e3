/*
 * Advance-processing actions with explicit codes 915, 909 and 9999; member order is not numeric
 * order.
 */
namespace Albeno.Pos.UI.Forms {
    internal enum ProcessAdvancesType {
		Fiscalize = 915,
        Void = 909,
        VoidedAdvance = 9999
    }
}
