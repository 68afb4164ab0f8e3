/*
 * Drives a receipt on backs through a fiscal device: opening it with statistics and a host,
 * registering Back records, inserting the receipt for a draft, and reporting an enumerator index.
 */
using ESIR_API.Fiscals;
using Albeno.Fiscal.Common;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    internal interface IReceiptOnBacks
    {
        Errors OpenReceiptOnFiscal(ReceiptsStatistics statistics, IFiscal fiscal, Host host);
        Errors RegisterReceiptItem(Back record, IFiscal fiscal);
        Errors InsertReceipt(Draft draft, IFiscal fiscal, Host host);
        int ReceiptEnumeratorIndex { get; }
    }
}
