/*
 * Builds the payment that covers the tax part of a draft for a tax-free sale. The factory returns
 * a null-payment implementer unless it gets a payment method and a partner proxy holding a search
 * result. Otherwise PaymentImplemeterTaxFree computes the amount once, in its constructor. It sums
 * tax per tariff over items whose user-date year is at or below the year type's numeric value. The
 * stored Payment keeps the method's Id and Fiscal flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;
using System.Data;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.UI.Forms
{
    internal class PaymentImplemeterFactory
    {
        internal IPaymentImplemeter Create(PaymentMethod payment, Draft draft, PartnersProxy partner)
        {
            // If any of these checks fails, the result is the null implementer, whose
            // ImplementPayment is null.
            if (partner == null || partner.PartnersResultProxy == null || partner.PartnersResultProxy.Result == null || payment == null)
            {
                return new PaymentImplemeterNull();
            }
            return new PaymentImplemeterTaxFree(payment, draft);
        }
    }
    internal class PaymentImplemeterNull : IPaymentImplemeter
    {
        public Payment ImplementPayment
        {
            get
            {
                return null;
            }
        }
    }
    internal class PaymentImplemeterTaxFree:IPaymentImplemeter
    {
        private Payment payment;
        /// <summary>
        /// This constructor uses the ManualInput year type.
        /// </summary>
        internal PaymentImplemeterTaxFree(PaymentMethod payment, Draft draft) : this(payment, draft, EmbassyDateUserYearType.ManualInput)
        {
        }

        private EmbassyDateUserYearType dateYearType = EmbassyDateUserYearType.ManualInput;

        internal PaymentImplemeterTaxFree(PaymentMethod payment, Draft draft, EmbassyDateUserYearType dateYearType)
        {
            this.dateYearType = dateYearType;
            try
            {
                // Tax is taken as the difference of rounded totals, so net plus tax equals the
                // rounded gross exactly. For example, gross 10.005 and tax 1.6675 give net 8.3375.
                // Rounding gives gross 10.01 and net 8.34, so the payment is 1.67.
                decimal totalNotoRound = draft.Items.TotalNoRound;
                decimal totalTax = TotalTax(draft.Items);
                decimal totalMinus = totalNotoRound - totalTax;
                totalNotoRound = Math.Round(totalNotoRound, 2, MidpointRounding.AwayFromZero);
                totalMinus = Math.Round(totalMinus, 2, MidpointRounding.AwayFromZero);
                totalTax = totalNotoRound - totalMinus;
                this.payment = new Payment(payment.Id, totalTax, payment.Fiscal);
            }
            catch
            {
                // Any exception during the calculation leaves the payment null, the same value the
                // null implementer returns.
                this.payment = null;
            }
        }
        public Payment ImplementPayment
        {
            get
            {
                return payment;
            }
        }



        private decimal TotalTax(DraftItemCollection draftItemCollection)
        {
            List<TaxRatesValue> taxRateValue = new List<TaxRatesValue>();
            foreach (DraftItem ditem in draftItemCollection)
            {
                // Items whose user-date year is above the numeric value of dateYearType are left
                // out of the tax sum.
                if (ditem.DateUser.Year <= (int)this.dateYearType)
                {
                    // Items are grouped by tariff. The first item of a tariff adds an entry with
                    // the next sequence number and that item's tax percentage. Every matching
                    // item, including the first, then adds its fiscal price and count to the
                    // entry.
                    List<TaxRatesValue> tariffRates = taxRateValue.Where(item => item.tarrif == ditem.Tariff).ToList();
                    if (tariffRates.Count == 0)
                    {
                        taxRateValue.Add(new TaxRatesValue(taxRateValue.Count + 1, ditem.Tariff, ditem.TaxPercentage));
                    }
                    TaxRatesValue taxItem = taxRateValue.Where(item => item.tarrif == ditem.Tariff).ToList()[0];
                    taxItem.AddTotal(ditem.Fiscal.Price, ditem.Count);
                }
            }
            decimal taxValueTotal = taxRateValue.Sum(x => x.ValueTax);
            // A negative sum becomes 0. Otherwise the sum is rounded to four places here, before
            // the two-place rounding in the constructor.
            return taxValueTotal < 0 ? 0 : Math.Round(taxValueTotal, 4, MidpointRounding.AwayFromZero);
        }
    }
}
