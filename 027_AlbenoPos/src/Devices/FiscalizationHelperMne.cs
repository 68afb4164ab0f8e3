/*
 * Builds one online fiscal invoice from a POS receipt and sends it for registration, then handles
 * failure and backup. OnInit clears the per-receipt lists. AddItems turns each item into amounts
 * before and after VAT and adds to the running total. AddPayments spends that total across the
 * payments. AddTax sums the per-item VAT data by rate and sets the total VAT. RegisterReceipt
 * passes all of it to RegisterInvoiceBuilder, so it must come last and needs AddTax first for the
 * VAT total. RegisterReceiptResult carries the outcome, and its default print type is Print.
 */
namespace Albeno.Pos.Devices
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    using Albeno.Fiscal.Common.FiscalServiceCG;

    #endregion

    internal class FiscalizationHelperMne : IFiscalizationHelper
    {
        /// <summary>
        /// Decimal places used when rounding the discount percent in GetItemDiscountPercent.
        /// </summary>
        private int ROUND_INDEX = 2;

        private const string MSG_FISCALIZATION_FAILED = "Neuspela fiskalizacija računa.";

        private const string MSG_RECEIPT_VOIDED_IN_DB = "Račun je storniran u bazi.";

        private const string MSG_RECEIPT_VOIDED_IN_DB_FAILED = "STORNIRANJE RAČUNA U BAZI NIJE USPEŠNO";

        private const string MSG_RECEIPT_VOIDED_IN_DB_FAILED_INFO = "SAČUVAJTE ISEČAK SA BROJEM RAČUNA ZA TEHNIČKU SLUŽBU !!!";

        /// <summary>
        /// Per-receipt state that AddItems, AddPayments and AddTax add to. Only OnInit clears these
        /// lists, so calling an Add method twice adds its entries twice.
        /// </summary>
        private List<InvoiceItemType> items;

        private IList<Albeno.Pos.Devices.ThermalPrinter.TaxRate> taxRate;

        /// <summary>
        /// Distinct tax rates met by AddItems, in first-seen order; AddTax writes one SameTaxType
        /// per entry.
        /// </summary>
        private IList<decimal> stope;

        private IList<PDV_SPECIFIKACIJA> listTaxSpecification;

        private List<PayMethodType> payments;

        private List<SameTaxType> taxes;

        /// <summary>
        /// Running gross total: AddItems adds to it, and AddPayments rounds it and then spends it.
        /// </summary>
        private decimal totalSum;

        private Albeno.Pos.Hosts.Host host;

        private RegisterReceiptBackUpfactory registerReceiptBackUpfactory;

        /// <summary>
        /// Set by OnInit when the partner has a VAT exemption. AddItems then zeroes VAT, and the
        /// builder calls also receive this flag.
        /// </summary>
        private bool ExemptFromVATSpecified;

        /// <summary>
        /// Exemption reason sent as EX and ExemptFromVAT. OnInit changes it only for an exempt
        /// partner; otherwise it keeps its earlier value.
        /// </summary>
        private ExemptFromVATSType vatClear = ExemptFromVATSType.VAT_CL25;

        private IOnLineFiscalizeConfiguration onLineFiscalizeConfiguration;

        private Albeno.Pos.UI.Forms.PartnerInfo partner;

        /// <summary>
        /// Sum of the rounded per-rate VAT from AddTax, passed to AddTotalsOnPrice.
        /// </summary>
        private decimal TotVATAmt;

        internal FiscalizationHelperMne(IList<Albeno.Pos.Devices.ThermalPrinter.TaxRate> taxRate, Albeno.Pos.Hosts.Host host, IOnLineFiscalizeConfiguration onLineFiscalizeConfiguration)
        {
            this.taxRate = taxRate;
            this.host = host;
            this.onLineFiscalizeConfiguration = onLineFiscalizeConfiguration;
            partner = null;
            // initialize is true here, so the backup factory is not created yet.
            OnInit(true, partner);
        }

        /// <summary>
        /// Clears all per-receipt state for a new receipt. The backup factory is created only when
        /// initialize is false and no factory exists yet, so RegisterReceipt needs OnInit(false, …)
        /// to have run at least once before it.
        /// </summary>
        public void OnInit(bool initialize, Albeno.Pos.UI.Forms.PartnerInfo partner)
        {
            this.partner = partner;
            items = new List<InvoiceItemType>();
            stope = new List<decimal>();
            payments = new List<PayMethodType>();
            taxes = new List<SameTaxType>();
            listTaxSpecification = new List<PDV_SPECIFIKACIJA>();
            totalSum = 0;
            ExemptFromVATSpecified = false;
            if (partner != null && !string.IsNullOrEmpty(partner.ExemptFromVats))
            {
                ExemptFromVATSpecified = true;
                // GetExemptFromVATSType can throw for an unknown name, and nothing here catches
                // it.
                vatClear = GetExemptFromVATSType(partner.ExemptFromVats);
            }
            if (!initialize && registerReceiptBackUpfactory == null)
            {
                registerReceiptBackUpfactory = new RegisterReceiptBackUpfactory(onLineFiscalizeConfiguration);
            }
        }

        /// <summary>
        /// Looks up the rate for a tariff code. It returns -1 when no entry has that code or when
        /// the lookup throws, for example when taxRate is null; that -1 then enters the price
        /// formulas as the rate.
        /// </summary>
        private decimal GetItemTaxRate(int tariff)
        {
            try
            {
                var item = taxRate.FirstOrDefault(x => x.Code == tariff);
                if (item == null)
                {
                    return -1;
                }
                else
                {
                    return item.Rate;
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Derives the discount from the sold and original unit prices. Price 90 and original 100
        /// give 100 - 9000/100 = 10. A zero original price throws and gives 0, and a price above
        /// the original is clamped to 0.
        /// </summary>
        private decimal GetItemDiscountPercent(Albeno.Pos.Devices.ThermalPrinter.FiscalReceiptItem item)
        {
            try
            {
                decimal discountPercent = decimal.Round(100 - (((item.Price * 100) / item.OriginalPrice)), ROUND_INDEX);

                if (discountPercent < 0)
                {
                    discountPercent = 0;
                }
                return discountPercent;
            }
            catch
            {
                return 0;
            }
        }

        public void AddItems(IList<Albeno.Pos.Devices.ThermalPrinter.FiscalReceiptItem> itemList)
        {
            IOnLineFiscalItem2Service onLineFiscalizationItem = new OnLineFiscalItem2Mne();
            // constOne works out to 100 and constTwo to 1, so the formulas below divide
            // percentages by 100. Amounts are rounded to 4 places, away from zero.
            decimal constOne = 1000000m / 100m / 100m;
            decimal constTwo = 1.0000m;
            int roundParam = 4;

            foreach (var item in itemList)
            {
                decimal itemTaxRate = GetItemTaxRate(item.TaxRateCode);
                decimal itemDiscountPercent = GetItemDiscountPercent(item);
                decimal itemQuantity = item.Quantity;
                // Worked example with price 90, original 100 (discount 10), rate 21 and quantity
                // 2. unitBeforeVat is 90 / (1.21 × 0.9) = 82.6446 and priceAfterVat is 180.
                // vatAmount is 180 × (1 - 1/1.21) = 31.2397, and priceBeforeVat is 148.7603.
                // unitBeforeDiscountPrice is the VAT part of one unit, 15.6198, and
                // unitBeforeDiscountPriceBeforeVat is 74.3802.
                decimal itemPricePerUnitAfterAllDiscounts = item.Price;

                //UNIT_BEFORE_VAT
                decimal unitBeforeVat = decimal.Round((itemPricePerUnitAfterAllDiscounts / ((constTwo + (itemTaxRate / constOne)) * (constTwo - (itemDiscountPercent / constOne)))), roundParam, MidpointRounding.AwayFromZero);

                //PRICE_AFTER_VAT
                decimal priceAfterVat = decimal.Round((itemPricePerUnitAfterAllDiscounts * itemQuantity), roundParam, MidpointRounding.AwayFromZero);

                //VAT_AMOUNT
                decimal vatAmount = decimal.Round((priceAfterVat * (constTwo - (constTwo / (constTwo + (itemTaxRate / constOne))))), roundParam, MidpointRounding.AwayFromZero);

                //PRICE_BEFORE_VAT
                decimal priceBeforeVat = decimal.Round((priceAfterVat - vatAmount), roundParam, MidpointRounding.AwayFromZero);

                //UNIT_BEFORE_DISCOUNT_PRICE
                decimal unitBeforeDiscountPrice = decimal.Round((itemPricePerUnitAfterAllDiscounts * (constTwo - (constTwo / (constTwo + (itemTaxRate / constOne))))), roundParam, MidpointRounding.AwayFromZero);

                //UNIT_BEFORE_DISCOUNT_PRICE_BEFORE_VAT
                decimal unitBeforeDiscountPriceBeforeVat = decimal.Round((itemPricePerUnitAfterAllDiscounts - unitBeforeDiscountPrice), roundParam, MidpointRounding.AwayFromZero);

                // Ako je osloobodjen pdv, na cenjer treba da bude ispisano u kolonu cena sa pdv-om = cena bez pdva
                if (this.ExemptFromVATSpecified)
                {
                    // Exempt partner: the item is re-tagged with the code of the first tariff
                    // whose rate is 0, or -1 if there is none or the search throws. VAT and rate
                    // become 0, and the line total falls to the net amount. In the example, UPA
                    // becomes 82.6446 × 0.9 = 74.3801 and PA becomes 148.7603.
                    int newTarifa = -1;
                    try
                    {
                        var taxrate0 = this.taxRate.FirstOrDefault(x => x.Rate == 0);

                        if (taxrate0 != null)
                        {
                            newTarifa = taxrate0.Code;
                        }
                    }
                    catch
                    {
                        newTarifa = -1;
                    }

                    item.FiscalReceiptItemSet(unitBeforeDiscountPriceBeforeVat, unitBeforeVat, newTarifa);
                    vatAmount = 0;
                    itemTaxRate = 0;
                    itemPricePerUnitAfterAllDiscounts = unitBeforeVat;
                    itemPricePerUnitAfterAllDiscounts = decimal.Round(unitBeforeVat * (1 + (itemTaxRate / 100)) * (1 - (itemDiscountPercent / 100)), roundParam, MidpointRounding.AwayFromZero);
                    priceAfterVat = priceBeforeVat;
                }

                // totalSum collects the line totals as sent, so for an exempt partner it holds net
                // amounts.
                totalSum = totalSum + decimal.Round(priceAfterVat, 4, MidpointRounding.AwayFromZero);

                // Records each rate once, after any change made for an exempt partner.
                if (!stope.Any(x => x == itemTaxRate))
                {
                    stope.Add(itemTaxRate);
                }

                // One specification per item; AddTax later groups these entries by StopaPDV.
                listTaxSpecification.Add(new PDV_SPECIFIKACIJA
                {
                    Osnovica = priceBeforeVat,
                    PDV = vatAmount,
                    StopaPDV = itemTaxRate,
                    Kolicina = item.Quantity
                });


                // R is sent only for a nonzero discount. EX and IN are filled in but marked as not
                // specified, so the exemption is carried through the builder's flag instead.
                items.Add(new InvoiceItemType()
                {
                    N = onLineFiscalizationItem.GetName(item.Name),
                    C = item.BarCode,
                    U = item.MeasurementUnit,
                    Q = (double)item.Quantity,
                    UPB = unitBeforeVat,
                    UPA = itemPricePerUnitAfterAllDiscounts,
                    PB = priceBeforeVat,
                    VR = itemTaxRate,
                    VRSpecified = true,
                    VA = vatAmount,
                    VASpecified = true,
                    PA = priceAfterVat,
                    R = itemDiscountPercent,
                    RSpecified = itemDiscountPercent != 0,
                    RR = false,
                    RRSpecified = true,
                    EX = vatClear,
                    EXSpecified = false,
                    IN = false,
                    INSpecified = false
                });

                if (Logger.Log.IsWarnEnabled) Logger.Log.WarnFormat("InvoiceItemType ==> N = {0}, C = {1}, U = {2}, Q = {3}, UPB = {4}, UPA = {5}, PB = {6}, VR = {7}, VA = {8}, PA = {9}, R = {10}", onLineFiscalizationItem.GetName(item.Name), item.BarCode, item.MeasurementUnit, (double)item.Quantity, unitBeforeVat, itemPricePerUnitAfterAllDiscounts, priceBeforeVat, itemTaxRate, vatAmount, priceAfterVat, itemDiscountPercent);
            }
        }

        /// <summary>
        /// Names other than VAT_CL25 go through Enum.Parse, which is case sensitive and throws for
        /// names not in ExemptFromVATSType.
        /// </summary>
        private ExemptFromVATSType GetExemptFromVATSType(string enumValue)
        {
            if (enumValue == "VAT_CL25")
            {
                return ExemptFromVATSType.VAT_CL25;
            }
            return (ExemptFromVATSType)Enum.Parse(typeof(ExemptFromVATSType), enumValue);
        }

        /// <summary>
        /// Returns a one-entry list holding the loyalty voucher number, or null when there is no
        /// voucher or reading the payment throws.
        /// </summary>
        private List<VoucherType> GetPaymentVoucherList(Payment payment)
        {
            List<VoucherType> PaymentVoucherList = null;
            try
            {
                if (payment.LoyaltyVoucher != null)
                {
                    PaymentVoucherList = new List<VoucherType>();
                    PaymentVoucherList.Add(new VoucherType
                    {
                        Num = payment.LoyaltyVoucher.Number
                    });
                }
            }
            catch
            {
                PaymentVoucherList = null;
            }
            return PaymentVoucherList;
        }

        public void AddPayments(IList<Albeno.Pos.Devices.ThermalPrinter.FiscalReceiptPayment> onLineFiscalizationPayments, ReceiptsStatistics stat)
        {
            try
            {
                // Rounding to 2 places first means the cash payment and the remainder below work
                // in whole cents.
                totalSum = Math.Round(totalSum, 2, MidpointRounding.AwayFromZero);
                List<VoucherType> PaymentVoucherList = null;
                var paysMethod = new List<PayMethodType>();
                bool takesOpenTotal = stat.CorrectiveReceipt != null && stat.CorrectiveReceipt.Type == CorrectiveInvTypeSType.DEF_QTY_AMT;

                // OrderBy on a bool puts false first and keeps the given order within each group,
                // so cash comes last unless takesOpenTotal is true.
                foreach (var payment in onLineFiscalizationPayments.OrderBy(x => x.PaymentType == PaymentType.Cash && !takesOpenTotal))
                {
                    // Payments whose Id is 652 are skipped entirely, so they neither reduce
                    // totalSum nor appear in the invoice.
                    if (payment.GetPayment.Id != 652)
                    {
                        var payMount = payment.Amount;
                        PaymentVoucherList = GetPaymentVoucherList(payment.GetPayment);

                        // A cash payment, or any payment on a DEF_QTY_AMT corrective receipt,
                        // takes whatever total is still open instead of its own amount, and zeroes
                        // it. Other payments only reduce the open total. Cash payments are taken
                        // after the others, whatever their order (on a DEF_QTY_AMT receipt the
                        // order stays as given). Example: total 100 with a card payment of 60
                        // gives cash 40.
                        if (payment.PaymentType == PaymentType.Cash || takesOpenTotal)
                        {
                            payMount = totalSum;
                            totalSum = 0;
                        }
                        else
                        {
                            totalSum -= payment.Amount;
                        }

                        paysMethod.Add(new PayMethodType()
                        {
                            Type = ZenmeZa.AlbenoFiscalHelper.GetPUPaymentMethod(payment.GetPayment.Id),
                            Amt = payMount,
                            CompCard = (string.IsNullOrEmpty(stat.LoyaltyCard) ? null : stat.LoyaltyCard),
                            Vouchers = PaymentVoucherList != null ? PaymentVoucherList.ToArray() : null
                        });
                    }
                }

                // A leftover below 0.03 in either direction is sent as one more payment, typed
                // after the method that GetPayMethodType returns for the sector's cash id. For
                // example, total 100.02 with a card payment of 100 leaves 0.02. Larger leftovers
                // stay in totalSum and are not paid.
                if (totalSum != 0 && Math.Abs(totalSum) < (decimal)0.03)
                {
                    if (Logger.Log.IsWarnEnabled) Logger.Log.WarnFormat("warning: OnlineFiscalizationItem ==> AddPayments totalSum reminder added to Cash Payment type: Amount: {0}", totalSum);

                    AddPaymentRoundDifference rdif = new AddPaymentRoundDifference();

                    var cashPayment = rdif.GetPayMethodType(paysMethod, host.User.Point.Sector.Cashs.Id);
                    if (cashPayment != null)
                    {
                        paysMethod.Add(new PayMethodType()
                        {
                            Type = cashPayment.Type,
                            Amt = totalSum,
                            CompCard = cashPayment.CompCard,
                            Vouchers = cashPayment.Vouchers
                        });
                        totalSum = 0;
                    }
                }

                // Merges payments that have the same type, company card and voucher array. Arrays
                // compare by reference, and each voucher list is built fresh, so payments with
                // vouchers stay separate while those with null vouchers merge.
                var grouped = paysMethod.GroupBy(x => new { x.Type, x.CompCard, x.Vouchers }).Select(x => new { x.Key.Type, Amt = x.Sum(y => y.Amt), x.Key.CompCard, x.Key.Vouchers });
                foreach (var item in grouped)
                {
                    payments.Add(new PayMethodType
                    {
                        Type = item.Type,
                        Amt = item.Amt,
                        CompCard = item.CompCard,
                        Vouchers = item.Vouchers
                    });

                    // Any exception ends the method without a message, keeping only the payments
                    // already added in this loop.
                    if (Logger.Log.IsWarnEnabled) Logger.Log.WarnFormat("Payments check ==> Nacin placanja = {0}, Iznos placanja = {1}, CompCard = {2}, Vouchers = {3}", item.Type, item.Amt, item.CompCard, item.Vouchers);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sums the specifications rate by rate and rounds each sum to 4 places. Two items at rate
        /// 21 with VAT 31.2397 and 5 give one entry with NumOfItems 2 and VATAmt 36.2397. TotVATAmt
        /// is reset, but taxes is not, so a second call adds duplicate entries.
        /// </summary>
        public void AddTax()
        {
            TotVATAmt = 0;
            foreach (var item in stope)
            {
                var container = listTaxSpecification.Where(x => x.StopaPDV == item);

                decimal PDV = 0M;
                decimal OsnovicaPDV = 0M;
                int broj_stavki = 0;

                foreach (var element in container)
                {
                    PDV += element.PDV;
                    OsnovicaPDV += element.Osnovica;
                    broj_stavki++;
                }
                OsnovicaPDV = decimal.Round(OsnovicaPDV, 4, MidpointRounding.AwayFromZero);
                PDV = decimal.Round(PDV, 4, MidpointRounding.AwayFromZero);
                TotVATAmt = TotVATAmt + PDV;

                taxes.Add(new SameTaxType
                {
                    NumOfItems = broj_stavki,
                    PriceBefVAT = OsnovicaPDV,
                    VATRate = item,
                    VATRateSpecified = true,
                    VATAmt = PDV,
                    VATAmtSpecified = true,
                    ExemptFromVAT = this.vatClear,
                    ExemptFromVATSpecified = false
                });

                if (Logger.Log.IsWarnEnabled) Logger.Log.WarnFormat("AddTax check ==> broj stavki = {0}, vrednost bez pdv = {1}, poreska stopa = {2}, iznos poreza = {3}, Razlog oslobodjenja = {4}", broj_stavki, OsnovicaPDV, item, PDV, this.vatClear);
            }
        }

        public RegisterReceiptResult RegisterReceipt(long receiptNo, Guid receiptId, DateTime created, CorrectiveInvType corrective)
        {

            // A date before 2000, such as DateTime.MinValue, is replaced with the current time.
            if (created.Year < 2000)
            {
                created = DateTime.Now;
            }

            DateTime? payDue;
            try
            {
                // With no partner the property access throws, and the pay date is left unset.
                payDue = partner.DateDue;
            }
            catch
            {
                payDue = null;
            }

            // A counter of zero or below is turned into an error result, and the builder is never
            // called.
            int fiscalCounter = OnLineFiscalizationReceiptCounter.GetFiscalReceiptSugested(-1);
            if (fiscalCounter <= 0)
            {
                return OnLineFiscalizationReceiptCounter.ErrorResult(fiscalCounter);
            }

            // created is passed for both date arguments.
            IRegisterInvoiceBuilder reg = new RegisterInvoiceBuilder(receiptId, created, InvoiceSType.Item0, created, fiscalCounter);

            reg.AddTotalsOnPrice(items, TotVATAmt, ExemptFromVATSpecified);
            reg.AddItemsList(items.ToArray());
            reg.AddPayMethods(payments.ToArray());
            reg.AddSameTaxes(taxes.ToArray());
            reg.AddBuyer(partner, ExemptFromVATSpecified);
            reg.AddPayDeadline(payDue);

            reg.AddCorrectiveInv(corrective);

            RegisterReceiptResult result = reg.Execute();


            bool dropped = false;
            // On a fiscalize error the draft is dropped. A drop that succeeds suppresses printing;
            // a drop that fails asks for an info print and adds a message.
            if (result.FiscalResult == RegisterReceiptResultType.FiscalizeError)
            {
                if (Logger.Log.IsErrorEnabled) Logger.Log.ErrorFormat("Service error response message >> {0}", result.ERROR);
                dropped = host.DraftDrop(receiptId);
                result.ERROR_ON_BACKUP += MSG_FISCALIZATION_FAILED + Environment.NewLine;
                if (dropped)
                {
                    result.PrintReceiptType = PrintReceiptFiscOnLineType.NoPrint;
                    result.ERROR_ON_BACKUP += MSG_RECEIPT_VOIDED_IN_DB;
                }
                else
                {
                    result.PrintReceiptType = PrintReceiptFiscOnLineType.PrintInfo;
                    result.ERROR_ON_BACKUP += MSG_RECEIPT_VOIDED_IN_DB_FAILED + Environment.NewLine + MSG_RECEIPT_VOIDED_IN_DB_FAILED_INFO;
                }
                if (Logger.Log.IsWarnEnabled) Logger.Log.WarnFormat("Dropping receipt as result of fiscalize error: drop = {0},FiscalResult={1},ERROR={2}", dropped, result.FiscalResult, result.ERROR_ON_BACKUP);
            }
            // When nothing was dropped, a result that is not FiscalizedOk and has export data is
            // backed up under the receipt id. A backup error message replaces any text already in
            // ERROR_ON_BACKUP.
            if (!dropped)
            {
                Errors responseMessage = null;
                if (BackUpFlag(result))
                {
                    responseMessage = registerReceiptBackUpfactory.DoBackUp(result.ExportData, string.Format("{0}", receiptId));
                }
                if (responseMessage != null)
                {
                    result.ERROR_ON_BACKUP = responseMessage.Message;
                }
            }

            // After a result marked for printing, the counter used is stored under the sector id
            // and POS number.
            if (result.PrintReceiptType == PrintReceiptFiscOnLineType.Print)
            {
                registerReceiptBackUpfactory.DoBackUp(fiscalCounter.ToString(), string.Format("{0}_{1}", host.User.Point.Sector.Id, host.PosNumber));
            }

            return result;
        }

        /// <summary>
        /// True only when fiscalization did not succeed and there is export data to save.
        /// </summary>
        private bool BackUpFlag(RegisterReceiptResult result)
        {
            if (result.FiscalResult != RegisterReceiptResultType.FiscalizedOk && !string.IsNullOrEmpty(result.ExportData))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Outcome of RegisterReceipt. Strings start empty rather than null, and PrintReceiptType
    /// defaults to Print, which RegisterReceipt reads to decide whether to store the counter.
    /// </summary>
    internal class RegisterReceiptResult
    {
        internal RegisterReceiptResult()
        {
            FiscalResult = RegisterReceiptResultType.None;
            JIKR = string.Empty;
            QR = string.Empty;
            IKOF = string.Empty;
            ERROR = string.Empty; ;
            ERROR_ON_BACKUP = string.Empty;
            ExportData = string.Empty;
            PrintReceiptType = PrintReceiptFiscOnLineType.Print;
        }

        internal RegisterReceiptResultType FiscalResult
        {
            get;
            set;
        }

        internal string JIKR
        {
            get;
            set;
        }

        internal string QR
        {
            get;
            set;
        }

        internal string IKOF
        {
            get;
            set;
        }

        internal string ERROR
        {
            get;
            set;
        }

        internal string ERROR_ON_BACKUP
        {
            get;
            set;
        }

        internal string ExportData
        {
            get;
            set;
        }

        internal PrintReceiptFiscOnLineType PrintReceiptType
        {
            get;
            set;
        }
    }
}
