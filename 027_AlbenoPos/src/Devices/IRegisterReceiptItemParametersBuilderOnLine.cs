/*
 * Same Build signature as IRegisterReceiptItemParametersBuilder, without its other members.
 */
namespace Albeno.Pos.Devices {
    internal interface IRegisterReceiptItemParametersBuilderOnLine {
        string Build(TradeItem tradeItem, decimal quantity);
    }
}
