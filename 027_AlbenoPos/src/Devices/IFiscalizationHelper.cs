/*
 * Collects receipt parts for fiscalization: OnInit takes a partner, the Add methods take items,
 * payments with ReceiptsStatistics, and tax. Only RegisterReceipt returns a value, a
 * RegisterReceiptResult for the given number, id, time and corrective data.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Fiscal.Common.FiscalServiceCG;
    using Albeno.Pos.Devices.ThermalPrinter;
    using Albeno.Pos.UI.Forms;
    using System;
    using System.Collections.Generic;

    internal interface IFiscalizationHelper {
        void OnInit(bool initialize, PartnerInfo partner);
        void AddItems(IList<FiscalReceiptItem> itemList);
        void AddPayments(IList<FiscalReceiptPayment> onLineFiscalizationPayments, ReceiptsStatistics stat);
        void AddTax();
        RegisterReceiptResult RegisterReceipt(long receiptNo, Guid receiptId, DateTime created, CorrectiveInvType corrective);
    }
}
