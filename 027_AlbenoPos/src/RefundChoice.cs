/*
 * Lists the refund paths, with Cancel as 0, and a contract exposing the chosen path and the sector
 * results from Search.
 */
using System.Windows.Forms;

using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using static Albeno.Pos.Search;

namespace Albeno.Pos
{
    internal enum RefundChoiceType
    {
        Cancel,
        Bill,
        Document,
        DocumentViaBill,
        DocumentViaBillSectorSelection
    }

    internal interface IRefundChoiceType
    {
        RefundChoiceType RefundChoice { get; }
        ResultCollection ResultsSector { get; }
    }
}
