/*
 * Exposes an item name length as a read-only int.
 */
namespace Albeno.Pos.Devices {

    internal interface ITradeItemHelper {
        int ItemNameLength { get; }
    }
}
