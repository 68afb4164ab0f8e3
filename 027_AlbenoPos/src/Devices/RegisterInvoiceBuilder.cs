/*
 * Collects the fields of one fiscal invoice and registers it with a single RegisterInvoice call.
 * The constructor takes the header values, and the Add methods set the rest. AddTotalsOnPrice and
 * AddBuyer derive their values, while the other Add methods only store their argument. A later
 * call therefore replaces an earlier value, and Execute sends whatever is stored at that moment.
 * Execute turns the reply into a RegisterReceiptResult, and its status goes through
 * AdapterFiscOnLineRegisterInvoice and AdapterRegisterResultType to become FiscalResult.
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Fiscal;
    using Albeno.Fiscal.Common.FiscalServiceCG;
    using Albeno.Pos.UI.Forms;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class RegisterInvoiceBuilder : IRegisterInvoiceBuilder
    {
        private Guid idRacunaIliSesije;
        private DateTime sendDateTime;
        private InvoiceSType typeOfInvoice;
        private DateTime issueDateTime;
        private int invoiceOrderNumber;
        private decimal? taxFreeAmount;
        private decimal? markupAmount;
        private decimal totalPriceWithoutVat;
        private decimal? goodsExportAmount;
        private decimal? totalVatAmount;
        private decimal totalPrice;
        private InvoiceItemType[] items;
        private PayMethodType[] payMethods;
        private SameTaxType[] sameTaxes;
        private BuyerType buyer;
        /// <summary>
        /// isIssuerInVat defaults to true. The other optional fields default to null, false or
        /// zero, so totalPrice and totalPriceWithoutVat are sent as 0 unless AddTotalsOnPrice runs.
        /// </summary>
        private bool isIssuerInVat = true;
        private bool isReverseCharge;
        private DateTime? payDeadline;
        private FeeType[] fees;
        private string paragonBlockNum;
        private CorrectiveInvType correctiveInv;
        private IICRefType[] iiCRefType;
        private SupplyDateOrPeriodType supplyDateOrPeriod;
        private CurrencyType currency;
        private BadDebtInvType badDebtInv;
        private SubseqDelivTypeSType? subseqDelivType;
        private SelfIssSType? typeOfSelfIssue;
        private bool isSimplifiedInvoice;
        /// <summary>
        /// Holds the reply of the latest Execute call.
        /// </summary>
        private OperationResultRegisterInvoice vsInvoice;

        internal RegisterInvoiceBuilder(Guid idRacunaIliSesije, DateTime sendDateTime, InvoiceSType typeOfInvoice, DateTime issueDateTime, int invoiceOrderNumber)
        {
            this.idRacunaIliSesije = idRacunaIliSesije;
            this.sendDateTime = sendDateTime;
            this.typeOfInvoice = typeOfInvoice;
            this.issueDateTime = issueDateTime;
            this.invoiceOrderNumber = invoiceOrderNumber;
        }

        #region "optional parameters"
		
        public void AddTaxFreeAmount(decimal? taxFreeAmount)
        {
            this.taxFreeAmount = taxFreeAmount;
        }

        public void AddMarkupAmount(decimal? markupAmount)
        {
            this.markupAmount = markupAmount;
        }

        public void AddGoodsExportAmount(decimal? goodsExportAmount)
        {
            this.goodsExportAmount = goodsExportAmount;
        }

        /// <summary>
        /// The list passed here is only summed and is not stored; the items sent with the invoice
        /// come from AddItemsList. taxFree sums PB instead of PA.
        /// </summary>
        public void AddTotalsOnPrice(List<InvoiceItemType> items, decimal TotVATAmt, bool taxFree)
        {
            // Example: PA values 10.005 and 5.004 sum to 15.009, which rounds to 15.01. TotVATAmt
            // 2.504 rounds to 2.50, so the price without VAT is 15.01 - 2.50 = 12.51. Midpoints
            // round away from zero, so 2.505 becomes 2.51.
            decimal totalPriceDef = items.Sum(x => taxFree ? x.PB : x.PA);
            totalPriceDef = decimal.Round(totalPriceDef, 2, MidpointRounding.AwayFromZero);

            this.totalVatAmount = decimal.Round(TotVATAmt, 2, MidpointRounding.AwayFromZero);
            // The difference of two 2-decimal values already has at most two decimals, so it is
            // not rounded again.
            this.totalPriceWithoutVat = totalPriceDef - (this.totalVatAmount ?? 0);
            // totalPriceDef is already rounded, so this second rounding leaves it unchanged.
            this.totalPrice = decimal.Round(totalPriceDef, 2, MidpointRounding.AwayFromZero);
        }

        public void AddItemsList(InvoiceItemType[] items)
        {
            this.items = items;
        }

        public void AddPayMethods(PayMethodType[] payMethods)
        {
            this.payMethods = payMethods; 
        }

        public void AddSameTaxes(SameTaxType[] sameTaxes)
        {
            this.sameTaxes = sameTaxes; 
        }
		
        public void AddIsIssuerInVat(bool isIssuerInVat)
        {
            this.isIssuerInVat = isIssuerInVat; 
        }

        /// <summary>
        /// A null partner clears any buyer set earlier. Both forms use country RS and ID type
        /// Item01.
        /// </summary>
        public void AddBuyer(PartnerInfo partner, bool taxFree)
        {
            if (partner == null)
                this.buyer = null;
            else
            {
                // For tax-free sales the buyer carries no address or town, and CountrySpecified is
                // false.
                if (taxFree)
                {
                    this.buyer = new BuyerType() { 
                        Country = CountryCodeSType.RS, 
                        IDNum = partner.TAX_ID.ToString(), 
                        CountrySpecified = false, 
                        IDType = IDTypeSType.Item01, 
                        Name = partner.Name, 
                        TIC = partner.TIC , 
                    };
                }
                else
                {
                    // Otherwise Town joins zip code and city with a space, for example "11000
                    // Beograd", and CountrySpecified is true.
                    this.buyer = new BuyerType() { 
                        Address = partner.Address, 
                        Country = CountryCodeSType.RS, 
                        IDNum = partner.TAX_ID.ToString(), 
                        CountrySpecified = true, 
                        IDType = IDTypeSType.Item01, 
                        Name = partner.Name, 
                        Town = partner.ZipCode + " " + partner.City,
                        TIC = partner.TIC , 
                    };
                }
            }
        }

        public void AddIsReverseCharge(bool isReverseCharge)
        {
            this.isReverseCharge = isReverseCharge;
        }

        public void AddPayDeadline(DateTime? payDeadline)
        {
            this.payDeadline = payDeadline;
        }

        public void AddFees(FeeType[] fees)
        {
            this.fees = fees; 
        }

        public void AddParagonBlockNum(string paragonBlockNum)
        {
            this.paragonBlockNum = paragonBlockNum; 
        }

        public void AddCorrectiveInv(CorrectiveInvType correctiveInv)
        {
            this.correctiveInv = correctiveInv; 
        }

        public void AddSumInvIicRefs(IICRefType[] iicRefs)
        {
            this.iiCRefType = iicRefs; 
        }

        public void AddSupplyDateOrPeriod(SupplyDateOrPeriodType supplyDateOrPeriod)
        {
            this.supplyDateOrPeriod = supplyDateOrPeriod; 
        }

        public void AddCurrency(CurrencyType currency)
        {
            this.currency = currency; 
        }

        public void AddBadDebtInv(BadDebtInvType badDebtInv)
        {
            this.badDebtInv = badDebtInv; 
        }

        public void AddSubseqDelivType(SubseqDelivTypeSType? subseqDelivType)
        {
            this.subseqDelivType = subseqDelivType; 
        }

        public void AddTypeOfSelfIssue(SelfIssSType? typeOfSelfIssue)
        {
            this.typeOfSelfIssue = typeOfSelfIssue; 
        }

        public void AddIsSimplifiedInvoice(bool isSimplifiedInvoice)
        {
            this.isSimplifiedInvoice = isSimplifiedInvoice; 
        }
        #endregion

        /// <summary>
        /// Items, pay methods and same taxes must have been set before this call; a null array here
        /// throws on ToArray. The adapter maps a null service result to ServiceUnavailable, and the
        /// result is then returned without the invoice fields.
        /// </summary>
        public RegisterReceiptResult Execute()
        {
            // ToArray hands the service new arrays, so the stored arrays are not passed
            // themselves.
            vsInvoice = ZenmeZa.AlbenoFiscalHelper.RegisterInvoice(idRacunaIliSesije, sendDateTime, typeOfInvoice, issueDateTime, invoiceOrderNumber, taxFreeAmount, markupAmount, totalPriceWithoutVat, goodsExportAmount, totalVatAmount, totalPrice, items.ToArray(), payMethods.ToArray(), sameTaxes.ToArray(), isIssuerInVat, buyer, isReverseCharge, payDeadline, fees, paragonBlockNum, correctiveInv, iiCRefType, supplyDateOrPeriod, currency, badDebtInv, subseqDelivType, typeOfSelfIssue, isSimplifiedInvoice, default(InvoiceTSType));
            RegisterReceiptResult registerReceiptResult = new RegisterReceiptResult();
            IAdapterRegisterResultType gfire = new AdapterRegisterResultType(new AdapterFiscOnLineRegisterInvoice(vsInvoice));
            registerReceiptResult.FiscalResult = gfire.ResultType;
            if (vsInvoice == null)
                return registerReceiptResult;

            // Each field is copied straight from the reply; the reply's Url becomes QR.
            registerReceiptResult.IKOF = vsInvoice.IKOF;
            registerReceiptResult.JIKR = vsInvoice.JIKR;
            registerReceiptResult.QR = vsInvoice.Url;
            registerReceiptResult.ERROR = vsInvoice.ErrorMessage;
            registerReceiptResult.ExportData = vsInvoice.ExportData;
            return registerReceiptResult;
        }
    }

    /// <summary>
    /// Adapts the invoice registration reply to the same interface as the deposit adapter. Its
    /// default of not OK with ServiceUnavailable leads to FiscalizeOffLine in
    /// AdapterRegisterResultType.
    /// </summary>
    internal class AdapterFiscOnLineRegisterInvoice : IAdapterFiscOnLineResultType
    {
        private bool isOK = false;
        private System.Net.HttpStatusCode getHttpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;

        internal AdapterFiscOnLineRegisterInvoice(OperationResultRegisterInvoice vsInvoice) 
        {
            if (vsInvoice != null)
            {
                isOK = vsInvoice.IsOK; 
                getHttpStatusCode = vsInvoice.httpStatusCode;
            }
        }

        public bool IsOK { get { return isOK; } }

        public System.Net.HttpStatusCode GetHttpStatusCode { get { return getHttpStatusCode; } }
    }
}
