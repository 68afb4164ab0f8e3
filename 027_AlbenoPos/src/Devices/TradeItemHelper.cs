/*
 * Gives the item name length for receipts: 36 characters when the fiscal device is an Fp700cg, and
 * 32 otherwise.
 */
namespace Albeno.Pos.Devices
{
    internal class TradeItemHelper : ITradeItemHelper
    {
        private readonly int _itemNameLength = 32;

        internal TradeItemHelper(IFiscal fiscal)
        {
            if (fiscal is Fp700cg)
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
