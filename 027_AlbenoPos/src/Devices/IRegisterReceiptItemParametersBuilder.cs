/*
 * Build returns a string for an item and quantity; SetFreeText also receives the IFiscal.
 */
namespace Albeno.Pos.Devices {
    internal interface IRegisterReceiptItemParametersBuilder{
        string Build(TradeItem tradeItem, decimal quantity);
        decimal GetPriceForProgramming(TradeItem tradeItem);
        string SetFreeText(TradeItem tradeItem, decimal quantity, IFiscal fiscal);
    }
}
