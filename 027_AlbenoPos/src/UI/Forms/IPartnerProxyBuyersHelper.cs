namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Exposes a buyer id and a buyer cost center id as strings.
    /// </summary>
    internal interface IPartnerProxyBuyersHelper
    { 
        string BuyerID { get; }
        string BuyerCostCenterID { get; }
    }
}
