/*
 * One line of a receipt: name, unit price, tax-rate code, quantity, original price, off,
 * measurement unit, bar code and fixed price discount. Only price, original price and tax-rate
 * code can change after construction, through FiscalReceiptItemSet, and the rest are readonly.
 * GetAmount is the line value that FiscalReceipt.GetTotal sums, and the tax calculators match
 * TaxRateCode against TaxRate.Code.
 */
using System;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class FiscalReceiptItem
    {
        #region Variables

        private readonly string name;

        private decimal price;

        private int taxRateCode;

        private readonly decimal quantity;

        private decimal originalPrice;

        private readonly decimal off;

        private readonly decimal fixedPriceDiscount;

        private readonly string measurementUnit = string.Empty;

        private readonly string barCode = string.Empty;

        #endregion

        /// <summary>
        /// fixedPriceDiscount is the last parameter, after barCode, so positional calls must keep
        /// that order.
        /// </summary>
        public FiscalReceiptItem(string name, decimal price, int taxRateCode, decimal quantity, decimal originalPrice,
                                 decimal off, string measurementUnit, string barCode ,decimal fixedPriceDiscount)
        {
            this.name = name;
            this.price = price;
            this.taxRateCode = taxRateCode;
            this.quantity = quantity;
            this.originalPrice = originalPrice;
            this.off = off;
            this.measurementUnit = measurementUnit;
            this.barCode = barCode;
            this.fixedPriceDiscount = fixedPriceDiscount;
        }

        /// <summary>
        /// Replaces price, original price and tax code together. A new tax code moves the item into
        /// another rate group in the tax calculators.
        /// </summary>
        public void FiscalReceiptItemSet(decimal priceSet, decimal originalPriceSet , int taxRateCodeSet)
        {
            this.originalPrice = originalPriceSet;
            this.price = priceSet;
            this.taxRateCode = taxRateCodeSet;
        }

        #region Properties

        public string Name
        {
            get
            {
                return name;
            }
        }

        public decimal Price
        {
            get
            {
                return price;
            }
        }

        public int TaxRateCode
        {
            get
            {
                return taxRateCode;
            }
        }

        public decimal Quantity
        {
            get
            {
                return quantity;
            }
        }

        public decimal OriginalPrice
        {
            get
            {
                return originalPrice;
            }
        }

        public decimal Off
        {
            get
            {
                return off;
            }
        }

        public string MeasurementUnit
        {
            get
            {
                return measurementUnit;
            }
        }

        public string BarCode
        {
            get
            {
                return barCode;
            }
        }
        #endregion

        /// <summary>
        /// Rounds Price times quantity away from zero to
        /// RoundDecimalsConfiguration.NumberOfDecimals. At two decimals, 1.235 × 2 gives 2.47 and
        /// 0.125 × 1 gives 0.13. OriginalPrice, Off and FixedPriceDiscount do not enter the result.
        /// </summary>
        public decimal GetAmount()
        {
            return decimal.Round(this.Price*this.quantity, RoundDecimalsConfiguration.NumberOfDecimals,MidpointRounding.AwayFromZero);
        }

        public decimal FixedPriceDiscount
        {
            get { return fixedPriceDiscount; }
        }
    }
}
