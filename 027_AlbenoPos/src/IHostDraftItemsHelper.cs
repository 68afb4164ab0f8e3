/*
 * Exposes whether totals are rounded on payment, and applies that rounding to a draft's item
 * collection.
 */
using System.Windows.Forms;

using Albeno.Pos.Configuration;
using Albeno.Pos.Discounts;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    internal interface IHostDraftItemsHelper
    {
        bool RoundTotalOnPayment { get; }
        void DraftItemTotalRoundTotalOnPayment(DraftItemCollection DraftItems);
    }
}
