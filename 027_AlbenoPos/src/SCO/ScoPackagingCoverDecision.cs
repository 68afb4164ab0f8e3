namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Decides how many secondary packages (boxes, crates) the self-checkout lane sells for a
    /// primary packaging: one for each full set of primaries the secondary holds, less those
    /// already on the lane. The packaging screen counts full boxes the same way.
    /// </summary>
    internal static class ScoPackagingCoverDecision
    {
        /// <summary>
        /// parentBarcode is the primary packaging, secondaryBarcode the box, countPackageBase the
        /// number of primaries one box holds. Returns the secondary line still to sell (KOLICINA
        /// whole boxes, 0 when none is due), or null when the box holds nothing.
        /// </summary>
        internal static NcrScoItem ResolveSecondary(NcrScoItemCollection items, string parentBarcode, string secondaryBarcode, decimal countPackageBase)
        {
            if (items == null || countPackageBase <= decimal.Zero)
                return null;

            decimal primaryCount = decimal.Zero;
            decimal secondaryCount = decimal.Zero;
            foreach (NcrScoItem item in items)
            {
                if (item.VOIDED)
                    continue;
                if (item.BARKOD == parentBarcode)
                    primaryCount += item.KOLICINA;
                else if (item.BARKOD == secondaryBarcode)
                    secondaryCount += item.KOLICINA;
            }

            // Full boxes only: 25 primaries with 12 to a box give 2.
            decimal fullBoxes = decimal.Truncate(primaryCount / countPackageBase);
            decimal missing = fullBoxes - secondaryCount;
            return new NcrScoItem(secondaryBarcode, 0, missing > decimal.Zero ? missing : decimal.Zero, 0);
        }
    }
}
