/*
 * Builds the fiscal service's request objects for TCR registration, cash deposits and invoices
 * from plain parameters. Each builder normalizes its inputs first. DateTime values are rebuilt to
 * whole seconds with Local kind, and decimal amounts go through ForceRound. The request then gets
 * a fresh header UUID from GetUUID. A nullable optional parameter becomes a value plus a matching
 * Specified flag, with a filler value when it is absent. GetInvoiceRequest also derives InvNum,
 * and it builds the tax period text through GetTaxPeriod. Any exception inside a builder's try
 * block yields null instead of a request.
 */
using System;
using System.Linq;
using Albeno.Fiscal.Common.FiscalServiceCG;
using RandomDataGenerator.Randomizers;
using RandomDataGenerator.FieldOptions;

namespace Albeno.Fiscal
{
    public static class FiscalHelper
    {
        /// <summary>
        /// Returns a random string shaped like a UUID: hex groups of 8-4-4-4-12 digits, where the
        /// third group starts with 1-5 and the fourth with 8, 9, a or b. The regex allows both
        /// letter cases, so hex letters may come out mixed.
        /// </summary>
        public static string GetUUID()
        {
            var r = RandomizerFactory.GetRandomizer(new FieldOptionsTextRegex { Pattern = @"[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[1-5][0-9a-fA-F]{3}-[89abAB][0-9a-fA-F]{3}-[0-9a-fA-F]{12}" });
            var st = r.Generate();
            return st;
        }

        /// <summary>
        /// Builds a TCR registration request. ValidFrom, when given, is cut to its date. When it is
        /// null, the field is filled with today's date but ValidFromSpecified is false.
        /// TypeSpecified is always true, so the device type (REGULAR by default) is always marked
        /// as supplied.
        /// </summary>
        public static RegisterTCRRequest GetRegisterTCRRequest(string IssuerTIN, string BusinUnitCode, string TCRIntID, string SoftCode, string MaintainerCode, DateTime SendDateTime, DateTime? ValidFrom = null, DateTime? ValidTo = null, TCRSType TypeOfDevice = TCRSType.REGULAR)
        {
            try
            {

                if (ValidFrom != null)
                    ValidFrom = ValidFrom.Value.Date;

                // Rebuilding from the parts drops fractions of a second and relabels Kind as Local
                // without shifting the clock value: a UTC 10:15:30.789 becomes Local 10:15:30.
                SendDateTime = new DateTime(SendDateTime.Year, SendDateTime.Month, SendDateTime.Day, SendDateTime.Hour, SendDateTime.Minute, SendDateTime.Second, DateTimeKind.Local);

                RegisterTCRRequest rn = new RegisterTCRRequest
                {
                    Header = new RegisterTCRRequestHeaderType
                    {
                        UUID = GetUUID(),
                        SendDateTime = SendDateTime
                    },
                    TCR = new TCRType
                    {
                        IssuerTIN = IssuerTIN,
                        BusinUnitCode = BusinUnitCode,
                        TCRIntID = TCRIntID,
                        SoftCode = SoftCode,
                        MaintainerCode = MaintainerCode,
                        ValidFrom = ValidFrom ?? DateTime.Now.Date,
                        Type = TypeOfDevice,
                        TypeSpecified = true,
                        ValidFromSpecified = ValidFrom != null,
                    }
                };

                return rn;
            }
            catch
            {
                // Any failure while building is reported as null, so callers must check the result
                // before using it.
                return null;
            }
        }

        /// <summary>
        /// Builds a cash-deposit request. CashAmount goes through ForceRound(2), and both
        /// timestamps are truncated to whole seconds with Local kind, the same way as in
        /// GetRegisterTCRRequest.
        /// </summary>
        public static RegisterCashDepositRequest GetCashDepositRequest(string IssuerTIN, DateTime SendDateTime, decimal CashAmount, DateTime ChangeDateTime, string TCRCode, CashDepositOperationSType Operation, SubseqDelivTypeSType? SubseqDelivType)
        {
            CashAmount = CashAmount.ForceRound(2);

            try
            {
                SendDateTime = new DateTime(SendDateTime.Year, SendDateTime.Month, SendDateTime.Day, SendDateTime.Hour, SendDateTime.Minute, SendDateTime.Second, DateTimeKind.Local);

                ChangeDateTime = new DateTime(ChangeDateTime.Year, ChangeDateTime.Month, ChangeDateTime.Day, ChangeDateTime.Hour, ChangeDateTime.Minute, ChangeDateTime.Second, DateTimeKind.Local);

                // A null SubseqDelivType leaves SUPSEQOFF as a filler with
                // SubseqDelivTypeSpecified false. A value that is passed in, even SUPSEQOFF, is
                // marked as specified.
                RegisterCashDepositRequest req = new RegisterCashDepositRequest
                {
                    Header = new RegisterCashDepositRequestHeaderType
                    {
                        SendDateTime = SendDateTime,
                        UUID = GetUUID(),
                        SubseqDelivType = SubseqDelivType.HasValue ? SubseqDelivType.Value : SubseqDelivTypeSType.SUPSEQOFF,
                        SubseqDelivTypeSpecified = SubseqDelivType.HasValue
                    },
                    CashDeposit = new CashDepositType
                    {
                        CashAmt = CashAmount,
                        ChangeDateTime = ChangeDateTime,
                        IssuerTIN = IssuerTIN,
                        TCRCode = TCRCode,
                        Operation = Operation
                    }
                };
                return req;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds an invoice registration request and changes the caller's objects in place.
        /// Amounts inside PayMethods, Items, SameTaxes, Fees, IICRefs and Approvals, and the dates
        /// of CorrectiveInv and IICRefs, are overwritten before they are attached, so those same
        /// instances end up in the request.
        /// </summary>
        public static RegisterInvoiceRequest GetInvoiceRequest(
    DateTime SendDateTime, // Date and Time of Sending 
    InvoiceSType TypeOfInvoice, //Type of the invoice 
    DateTime IssueDateTime,// Date and Time of issuance 
    int InvoiceOrderNumber,//Invoice numbering 
    string TCRCode,// Code of Tax registered cash register (TCR) 
    bool IsIssuerInVAT,// An indicator of whether issuer is in VAT system or not 
    decimal? TaxFreeAmount,// Amount exempt from tax ("oslobodjeno poreza") 
    decimal? MarkupAmount,// Amount of margin 
    decimal TotalPriceWithoutVAT,// Total price without Tax 
    decimal? GoodsExportAmount,// Amount of the goods export 
    decimal? TotalVATAmount,// Total VAT Amount 
    decimal TotalPrice, // Total Price 
    string OperatorCode,// Operators code 
    string BusinessUnitCode,// Code of business unit 
    string SoftwareCode,// Code of the software 
    bool IsReverseCharge,// An indicator of “reverse charge” for the invoice 
    DateTime? PayDeadline,// Paying Deadline 
    PayMethodType[] PayMethods,// Details for the payments 
    SellerType Seller,// Seller 
    BuyerType Buyer,// Buyer 
    InvoiceItemType[] Items,// Details of the items on the invoice 
    SameTaxType[] SameTaxes,// Same VAT items 
    FeeType[] Fees = null,// Fees 
    string ParagonBlockNum = null,// Invoice number/reference number 
    CorrectiveInvType CorrectiveInv = null,//Referent number of the invoice 
    IICRefType[] IICRefs = null, // Referent numbers of certain invoices 
    SupplyDateOrPeriodType SupplyDateOrPeriod = null,//Supply date or period 
    CurrencyType Currency = null,// Currency 
    BadDebtInvType BadDebtInv = null, // More details related to bad debt invoice 
    SubseqDelivTypeSType? SubseqDelivType = null, //Subsequent delivery type 
    SelfIssSType? TypeOfSelfIssue = null,//Self-issuing type 
    bool IsSimplifiedInvoice = false,  // Invoice is simplified 
    DateTime? TaxPeriod = null,//Tax period 
    ApprovalType[] Approvals = null, // Items about the subsequent deliveries types 
    InvoiceTSType InvoiceType = InvoiceTSType.INVOICE, //Invoice type 
    decimal? TotalPriceToPay = null,// Total Price to pay 
    string BankAccNum = null, // bank account numbers of the issuer 
    string Note = null // Note of the issuer 
)
        {
            try
            {
                // Payment amounts use ForceRound(2). Null or empty arrays are skipped and passed
                // through unchanged.
                if (PayMethods != null && PayMethods.Length > 0)
                {
                    foreach (var p in PayMethods)
                    {
                        p.Amt = p.Amt.ForceRound(2);
                    }
                }

                if (Items != null && Items.Length > 0)
                {
                    foreach (var i in Items)
                    {
                        // Item prices and bases use ForceRound(4). R, VR and VA are touched only
                        // when their Specified flag is set, so values that are not sent stay as
                        // given.
                        i.UPB = i.UPB.ForceRound(4);
                        i.UPA = i.UPA.ForceRound(4);

                        if (i.RSpecified)
                            i.R = i.R.ForceRound(4);

                        i.PB = i.PB.ForceRound(4);

                        if (i.VRSpecified)
                            i.VR = i.VR.ForceRound(4);

                        if (i.VASpecified)
                            i.VA = i.VA.ForceRound(4);

                        i.PA = i.PA.ForceRound(4);
                    }
                }

                if (SameTaxes != null && SameTaxes.Length > 0)
                {
                    foreach (var p in SameTaxes)
                    {
                        // SameTaxes rows mix arguments: PriceBefVAT and VATAmt get 4, while
                        // VATRate gets 2.
                        p.PriceBefVAT = p.PriceBefVAT.ForceRound(4);

                        if (p.VATAmtSpecified)
                            p.VATAmt = p.VATAmt.ForceRound(4);

                        if (p.VATRateSpecified)
                            p.VATRate = p.VATRate.ForceRound(2);
                    }
                }

                if (Fees != null && Fees.Length > 0)
                {
                    foreach (var p in Fees)
                    {
                        p.Amt = p.Amt.ForceRound(2);
                    }
                }

                if (CorrectiveInv != null)
                {
                    // Referenced invoice timestamps get the same whole-second, Local-kind rebuild
                    // as the header times.
                    CorrectiveInv.IssueDateTime = new DateTime(CorrectiveInv.IssueDateTime.Year, CorrectiveInv.IssueDateTime.Month, CorrectiveInv.IssueDateTime.Day, CorrectiveInv.IssueDateTime.Hour, CorrectiveInv.IssueDateTime.Minute, CorrectiveInv.IssueDateTime.Second, DateTimeKind.Local);
                }

                if (IICRefs != null && IICRefs.Length > 0)
                {
                    foreach (var p in IICRefs)
                    {
                        p.IssueDateTime = new DateTime(p.IssueDateTime.Year, p.IssueDateTime.Month, p.IssueDateTime.Day, p.IssueDateTime.Hour, p.IssueDateTime.Minute, p.IssueDateTime.Second, DateTimeKind.Local);
                        p.Amount = p.Amount.ForceRound(2);
                    }
                }

                // Approval amounts all use ForceRound(2). The optional ones are rounded only when
                // their Specified flag is set, while TotalAmt is always rounded.
                if (Approvals != null && Approvals.Length > 0)
                {
                    foreach (var p in Approvals)
                    {
                        if (p.DiscountAmtSpecified)
                            p.DiscountAmt = p.DiscountAmt.ForceRound(2);

                        if (p.ExemptFromVATSpecified)
                            p.ExemptFromVAT = p.ExemptFromVAT.ForceRound(2);

                        if (p.ReturnAmtSpecified)
                            p.ReturnAmt = p.ReturnAmt.ForceRound(2);

                        if (p.VATAmtSpecified)
                            p.VATAmt = p.VATAmt.ForceRound(2);

                        if (p.VATRateSpecified)
                            p.VATRate = p.VATRate.ForceRound(2);

                        p.TotalAmt = p.TotalAmt.ForceRound(2);
                    }
                }




                // Header and issue times are truncated here, after the nested objects.
                // IssueDateTime is truncated before InvNum reads its year.
                SendDateTime = new DateTime(SendDateTime.Year, SendDateTime.Month, SendDateTime.Day, SendDateTime.Hour, SendDateTime.Minute, SendDateTime.Second, DateTimeKind.Local);

                IssueDateTime = new DateTime(IssueDateTime.Year, IssueDateTime.Month, IssueDateTime.Day, IssueDateTime.Hour, IssueDateTime.Minute, IssueDateTime.Second, DateTimeKind.Local);


                // InvNum joins BusinessUnitCode, InvoiceOrderNumber, the four-digit year of
                // IssueDateTime and TCRCode with slashes; code BU1, number 15 and TCR code T9 give
                // "BU1/15/YYYY/T9". Null optional amounts become 0.00M with their Specified flag
                // false. PayDeadline falls back to DateTime.MinValue, and a null TypeOfSelfIssue
                // uses SUPSEQOFF as a filler. IsReverseChargeSpecified is always true, so false is
                // still marked as supplied. IIC and IICSignature are set to empty strings; this
                // method computes neither.
                RegisterInvoiceRequest rn = new RegisterInvoiceRequest
                {
                    Header = new RegisterInvoiceRequestHeaderType
                    {
                        UUID = GetUUID(),
                        SendDateTime = SendDateTime,
                        SubseqDelivType = SubseqDelivType.HasValue ? SubseqDelivType.Value : SubseqDelivTypeSType.SUPSEQOFF,
                        SubseqDelivTypeSpecified = SubseqDelivType.HasValue
                    },
                    Invoice = new InvoiceType
                    {
                        TypeOfInv = TypeOfInvoice,
                        TypeOfSelfIss = TypeOfSelfIssue.HasValue ? TypeOfSelfIssue.Value : SelfIssSType.SUPSEQOFF,
                        TypeOfSelfIssSpecified = TypeOfSelfIssue.HasValue,
                        IssueDateTime = IssueDateTime,
                        InvNum = BusinessUnitCode + "/" + InvoiceOrderNumber.ToString() + "/" + IssueDateTime.ToString("yyyy") + "/" + TCRCode,
                        InvOrdNum = InvoiceOrderNumber,
                        TCRCode = TCRCode,
                        IsIssuerInVAT = IsIssuerInVAT,
                        TaxFreeAmt = TaxFreeAmount != null ? TaxFreeAmount.Value.ForceRound(2) : 0.00M,
                        TaxFreeAmtSpecified = TaxFreeAmount != null,
                        MarkUpAmt = MarkupAmount != null ? MarkupAmount.Value.ForceRound(2) : 0.00M,
                        MarkUpAmtSpecified = MarkupAmount != null,
                        GoodsExAmt = GoodsExportAmount != null ? GoodsExportAmount.Value.ForceRound(2) : 0.00M,
                        GoodsExAmtSpecified = GoodsExportAmount != null,
                        TotPriceWoVAT = TotalPriceWithoutVAT.ForceRound(2),
                        TotVATAmt = TotalVATAmount != null ? TotalVATAmount.Value.ForceRound(2) : 0.00M,
                        TotVATAmtSpecified = TotalVATAmount != null,
                        TotPrice = TotalPrice.ForceRound(2),
                        OperatorCode = OperatorCode,
                        BusinUnitCode = BusinessUnitCode,
                        SoftCode = SoftwareCode,
                        IIC = "", // Unique invoice identifier code 
                        IICSignature = "", // Unique invoice identifier signature 

                        IsReverseCharge = IsReverseCharge,
                        IsReverseChargeSpecified = true,
                        PayDeadline = PayDeadline != null ? PayDeadline.Value : DateTime.MinValue,
                        PayDeadlineSpecified = PayDeadline != null,
                        ParagonBlockNum = ParagonBlockNum,
                        CorrectiveInv = CorrectiveInv,
                        IICRefs = IICRefs,
                        SupplyDateOrPeriod = SupplyDateOrPeriod,
                        PayMethods = PayMethods,
                        Currency = Currency,
                        Seller = Seller,
                        Buyer = Buyer,
                        Items = Items,
                        SameTaxes = SameTaxes,
                        Fees = Fees,

                        BadDebtInv = BadDebtInv,
                        TaxPeriod = TaxPeriod != null ? GetTaxPeriod(TaxPeriod.Value) : null,

                        Approvals = Approvals,
                        InvType = InvoiceType,
                        TotPriceToPay = TotalPriceToPay != null ? TotalPriceToPay.Value.ForceRound(2) : 0.00M,
                        TotPriceToPaySpecified = TotalPriceToPay != null,
                        BankAccNum = BankAccNum, // bank account numbers of the issuer 
                        Note = Note, // Note of the issuer 
                    }
                };
                return rn;
            }
            catch
            {
                // As in the other builders, any exception becomes a null result.
                return null;
            }
        }

        /// <summary>
        /// Formats a tax period as a two-digit month, a slash and a four-digit year; a March date
        /// gives "03/" followed by the year.
        /// </summary>
        private static string GetTaxPeriod(DateTime value)
        {
            return value.ToString("MM") + "/" + value.ToString("yyyy");
        }
    }
}
