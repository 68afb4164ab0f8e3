/*
 * Gives the item name length from the thermal printer paper width: 36 characters for Size80 paper,
 * and 28 for any other width.
 */
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    internal class TradeItemHelperPaperSize : ITradeItemHelper
    {
        private readonly int _itemNameLength = 28;

        internal TradeItemHelperPaperSize(ThermalPrinterPaperWidth paperWidth)
        {
            if (paperWidth == ThermalPrinterPaperWidth.Size80)
            {
                _itemNameLength = 36;
            }
        }

        public int ItemNameLength
        {
            get { return _itemNameLength; }
        }
    }
}
