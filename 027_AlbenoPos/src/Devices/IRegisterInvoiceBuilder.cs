/*
 * Builder for invoice registration. Each Add method supplies one part (amounts, item list, payment
 * methods, taxes, buyer, fees, corrective or referenced invoices, supply period, currency, and
 * several flags), and Execute returns a RegisterReceiptResult. Parameters typed as nullable, such
 * as taxFreeAmount, payDeadline, subseqDelivType and typeOfSelfIssue, accept null.
 */
namespace Albeno.Pos.Devices {
using System;
using Albeno.Fiscal.Common.FiscalServiceCG;
using Albeno.Pos.UI.Forms;
using System.Collections.Generic;

    internal interface IRegisterInvoiceBuilder {
        void AddTaxFreeAmount(decimal? taxFreeAmount);
        void AddMarkupAmount(decimal? markupAmount);
        /// <summary>
        /// Takes a mutable List of items together with a total VAT amount and the taxFree flag,
        /// unlike AddItemsList, which takes an array.
        /// </summary>
        void AddTotalsOnPrice(List<InvoiceItemType> items, decimal TotVATAmt, bool taxFree);
        void AddGoodsExportAmount(decimal? goodsExportAmount);
        void AddItemsList(InvoiceItemType[] items);
        void AddPayMethods(PayMethodType[] payMethods);
        void AddSameTaxes(SameTaxType[] sameTaxes);
        void AddIsIssuerInVat(bool isIssuerInVat);
        void AddBuyer(PartnerInfo partner, bool taxFree);
        void AddIsReverseCharge(bool isReverseCharge);
        void AddPayDeadline(DateTime? payDeadline);
        void AddFees(FeeType[] fees);
        void AddParagonBlockNum(string paragonBlockNum);
        void AddCorrectiveInv(CorrectiveInvType correctiveInv);
        void AddSumInvIicRefs(IICRefType[] iiCRefType);
        void AddSupplyDateOrPeriod(SupplyDateOrPeriodType supplyDateOrPeriod);
        void AddCurrency(CurrencyType currency);
        void AddBadDebtInv(BadDebtInvType badDebtInv);
        void AddSubseqDelivType(SubseqDelivTypeSType? subseqDelivType);
        void AddTypeOfSelfIssue(SelfIssSType? typeOfSelfIssue);
        void AddIsSimplifiedInvoice(bool isSimplifiedInvoice);
        /// <summary>
        /// The only member with a result; the Add methods all return void.
        /// </summary>
        RegisterReceiptResult Execute();
    }
}
