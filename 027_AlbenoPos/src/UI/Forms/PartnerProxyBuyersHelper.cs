/*
 * Read-only pair of buyer ID and buyer cost-center ID strings, fixed at construction. Neither
 * value is checked, so either may be null.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class PartnerProxyBuyersHelper : IPartnerProxyBuyersHelper
    {
        private string buyerID;
        private string buyerCostCenterID;

        internal PartnerProxyBuyersHelper(string buyerID, string buyerCostCenterID)
        {
            this.buyerID = buyerID;
            this.buyerCostCenterID = buyerCostCenterID;
        }
        public string BuyerID
        {
            get
            {
                return buyerID;
            }
        }
        public string BuyerCostCenterID
        {
            get
            {
                return buyerCostCenterID;
            }
        }
    }
}
