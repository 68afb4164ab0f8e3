namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Hosts;

    /// <summary>
    /// Whether the till keeps quiet about the coupons a bill left unused: no list to confirm at
    /// the till and no notice to the self-checkout lane. Set per till by the static item
    /// HideUnusedBarcodeInfo.
    /// </summary>
    internal static class UnusedBarcodesPolicyManager
    {
        internal static bool HideUnusedBarcodeInfo(Host host)
        {
            return host.User.Point.StaticItems.GetBoolean(StaticItemType.HideUnusedBarcodeInfo);
        }
    }
}
