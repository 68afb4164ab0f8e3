/*
 * Checks a draft bill total against a barcode bill discount's limits. Create picks the range
 * validator when the discount has a maximum and the minimum-only validator otherwise. Both
 * validators also demand that the total reach the barcode's own minimal amount. NotValid returns
 * true to reject, and Message gives the text for that rejection.
 */
using Albeno.Pos.Formats;

using System;

namespace Albeno.Pos.Discounts
{
    internal class BarcodeBillDiscountAmountMinimalValidator : IBarcodeBillDiscountAmountRangeValidator
    {
        private readonly decimal draftTotal;
        private readonly decimal discountMinAmount;
        private readonly decimal barcodeMinimalAmount;

        internal BarcodeBillDiscountAmountMinimalValidator(decimal draftTotal, decimal discountMinAmount, decimal barcodeMinimalAmount)
        {
            this.draftTotal = draftTotal;
            this.discountMinAmount = discountMinAmount;
            this.barcodeMinimalAmount = barcodeMinimalAmount;
        }

        /// <summary>
        /// Both minimums are inclusive: a total of 100 with minimums 100 and 50 passes, while 99.99
        /// fails.
        /// </summary>
        public bool NotValid()
        {
            if (this.draftTotal < this.discountMinAmount || this.draftTotal < this.barcodeMinimalAmount)
            {
                Logger.Log.Debug("Total amount is outside of defined boundaries. Aborting draft modification.");
                return true;
            }

            return false;
        }

        public string Message
        {
            // The same UI string is returned whichever minimum failed.
            get { return Albeno.Pos.UI.Strings.List[545]; }
        }
    }

    internal class BarcodeBillDiscountAmountRangeValidator : IBarcodeBillDiscountAmountRangeValidator
    {
        private readonly decimal draftTotal;
        private readonly decimal discountMinAmount;
        private readonly decimal barcodeMinimalAmount;
        private readonly decimal discountMaxAmount;
        /// <summary>
        /// Filled only by NotValid, so it stays null before the first call and when only the
        /// barcode minimum fails.
        /// </summary>
        private string message;

        internal BarcodeBillDiscountAmountRangeValidator(decimal draftTotal, decimal discountMinAmount, decimal discountMaxAmount, decimal barcodeMinimalAmount)
        {
            this.draftTotal = draftTotal;
            this.discountMinAmount = discountMinAmount;
            this.barcodeMinimalAmount = barcodeMinimalAmount;
            this.discountMaxAmount = discountMaxAmount;
        }

        public bool NotValid()
        {
            // Both bounds are inclusive: with range 100 to 500, a total of 500 passes and 500.01
            // fails with the range message.
            bool amountCheckSuccessful = (this.discountMinAmount <= draftTotal && draftTotal <= this.discountMaxAmount);
            if (!amountCheckSuccessful || this.draftTotal < this.barcodeMinimalAmount)
            {
                Logger.Log.Debug("Total amount is outside of defined boundaries. Aborting draft modification.");

                if (!amountCheckSuccessful)
                {
                    // Amounts use the N2 format with the Digits.LocalFull provider.
                    this.message = String.Format("Iznos računa: {0}", this.draftTotal.ToString("N2", Digits.LocalFull))
                        + Environment.NewLine + String.Format("Dozvoljeni raspon iznosa računa: [{0}-{1}]",
                        this.discountMinAmount.ToString("N2", Digits.LocalFull),
                        this.discountMaxAmount.ToString("N2", Digits.LocalFull));
                }
                return true;
            }

            return false;
        }

        public string Message
        {
            get { return message; }
        }
    }

    internal class BarcodeBillDiscountValidator
    {
        internal IBarcodeBillDiscountAmountRangeValidator Create(BarcodeBillDiscountDiscount discount, decimal draftTotal, decimal barcodeMinimalAmount)
        {
            // Whether MaxAmount has a value alone decides the validator type.
            if (discount.MaxAmount != null)
                return new BarcodeBillDiscountAmountRangeValidator(draftTotal, discount.MinimalAmount, discount.MaxAmount.Value, barcodeMinimalAmount);

            return new BarcodeBillDiscountAmountMinimalValidator(draftTotal, discount.MinimalAmount, barcodeMinimalAmount);
        }
    }
}
