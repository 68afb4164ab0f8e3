/*
 * Declares when a packaging charge applies, and a contract that finds covers for receipt items,
 * adds a package, and reports whether cover search is enabled.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Albeno.Pos.Configuration;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    internal enum PackagingChargeType
    {
        Default,
        DialogBeforePayment
    }

    internal interface IPackaging
    {
        IList<CoverItems> GetCovers(ReceiptItemCollection receiptItems);
        void AddPackage();
        Boolean ButtonSearchCoversEnabled { get; }
    }
}
