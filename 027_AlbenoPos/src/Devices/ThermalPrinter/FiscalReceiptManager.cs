using System;
using System.Collections.Generic;
using System.Globalization;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// Keeps the fiscal receipt NCR7199 is building: its lines and payments, from which the totals,
    /// the tax summary and the data sent to the tax service come. A receipt sold without VAT (its
    /// flag says so, for a partner exempt from VAT) carries every line at its price without VAT
    /// under the code of the zero tax rate, and prints a tax summary with no VAT.
    /// </summary>
    internal class FiscalReceiptManager
    {
        private readonly IEncodingConverter converter;
        private readonly FiscalReceipt fiscalReceipt = new FiscalReceipt();
        private IVatExcludedFlag vatExcludedFlag;

        internal FiscalReceiptManager(IEncodingConverter converter)
        {
            this.converter = converter;
        }

        /// <summary>
        /// Starts a new receipt: lines, payments and fiscal identifiers are cleared.
        /// </summary>
        internal void Open(IVatExcludedFlag vatExcludedFlag)
        {
            this.vatExcludedFlag = vatExcludedFlag;
            fiscalReceipt.Open();
        }

        internal void Close()
        {
            fiscalReceipt.Close();
        }

        /// <summary>
        /// Adds the line sold: the item's price and tax code (without VAT on a VAT-excluded
        /// receipt), the quantity, the original price and the discount. The name is kept as the
        /// till gave it, for the tax service.
        /// </summary>
        internal void Calculate(TradeItem tradeItem, decimal quantity, decimal off, IDictionary<int, TaxRate> taxRates)
        {
            decimal price = tradeItem.Price;
            decimal originalPrice = tradeItem.OriginalPrice;
            int taxRateCode = tradeItem.Tariff;
            if (VatExcluded())
            {
                price = WithoutVat(price, tradeItem.Tariff, taxRates);
                originalPrice = WithoutVat(originalPrice, tradeItem.Tariff, taxRates);
                taxRateCode = ZeroRateCode(tradeItem.Tariff, taxRates);
            }
            fiscalReceipt.Add(new FiscalReceiptItem(tradeItem.Name, price, taxRateCode, quantity, originalPrice,
                                                    off, tradeItem.Jme, tradeItem.BarKod, tradeItem.FixedPriceDiscount));
        }

        /// <summary>
        /// The item as the receipt prints it: a copy with its texts converted for the printer and,
        /// on a VAT-excluded receipt, its prices without VAT under the zero rate's code, the same
        /// figures Calculate keeps. The original price matters only in the discount layout.
        /// </summary>
        internal TradeItem GetCopyOnTradeItem(TradeItem tradeItem, decimal quantity, bool newFormatFlag, IDictionary<int, TaxRate> taxRates)
        {
            TradeItem copy = tradeItem.Copy();
            copy.Name = converter.Convert(tradeItem.Name);
            copy.NameItemScreenDisplay = converter.Convert(tradeItem.NameItemScreenDisplay);
            copy.Jme = converter.Convert(tradeItem.Jme);
            if (VatExcluded())
            {
                copy.Price = WithoutVat(tradeItem.Price, tradeItem.Tariff, taxRates);
                if (newFormatFlag)
                {
                    copy.OriginalPrice = WithoutVat(tradeItem.OriginalPrice, tradeItem.Tariff, taxRates);
                }
                copy.Tariff = (byte)ZeroRateCode(tradeItem.Tariff, taxRates);
            }
            return copy;
        }

        internal void AddReceiptPayment(FiscalReceiptPayment payment)
        {
            fiscalReceipt.Add(payment);
        }

        internal int ItemsCount()
        {
            return fiscalReceipt.Items.Count;
        }

        internal decimal GetTotal()
        {
            return fiscalReceipt.GetTotal();
        }

        internal decimal GetTotalPayments()
        {
            return fiscalReceipt.GetTotalPayments();
        }

        /// <summary>
        /// The receipt as it stands. Closing stamps its closing time, which stays MinValue while
        /// the receipt is open (the tax summary reads it before that).
        /// </summary>
        internal FiscalReceipt GetFiscalReceipt(bool closing)
        {
            if (closing)
            {
                fiscalReceipt.DatumZatvaranjaRacuna = DateTime.Now;
            }
            return fiscalReceipt;
        }

        /// <summary>
        /// The fiscal identifiers a reprinted receipt already has, which the tax service does not
        /// issue again.
        /// </summary>
        internal void SetAnalitics(string jikr, string qrCodeUrl, string ikof)
        {
            fiscalReceipt.JIKR = jikr;
            fiscalReceipt.QRCODE_URL = qrCodeUrl;
            fiscalReceipt.IKOF = ikof;
        }

        /// <summary>
        /// The tax summary printed before the payments: with no VAT on a VAT-excluded receipt,
        /// otherwise per tax rate.
        /// </summary>
        internal IFormatPrePayments FormatPrePaymentsFactory(IFormatter formatter, CultureInfo culture)
        {
            if (VatExcluded())
            {
                return new FormatPrePaymentsMneTaxFree(formatter, culture);
            }
            return new FormatPrePaymentsMne(formatter, culture);
        }

        private bool VatExcluded()
        {
            return vatExcludedFlag != null && vatExcludedFlag.VatExcluded();
        }

        /// <summary>
        /// A gross price without the VAT of its rate, to four decimals as the tax service takes it,
        /// e.g. 121.00 at 21% gives 100.0000. An unknown code leaves the price as it is.
        /// </summary>
        private static decimal WithoutVat(decimal price, int taxRateCode, IDictionary<int, TaxRate> taxRates)
        {
            TaxRate rate;
            if (taxRates == null || !taxRates.TryGetValue(taxRateCode, out rate))
            {
                return price;
            }
            return decimal.Round(price * 100M / (100M + rate.Rate), 4, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The code of the zero tax rate; without one the item keeps its own code.
        /// </summary>
        private static int ZeroRateCode(int taxRateCode, IDictionary<int, TaxRate> taxRates)
        {
            if (taxRates != null)
            {
                foreach (TaxRate rate in taxRates.Values)
                {
                    if (rate.Rate == 0M)
                    {
                        return rate.Code;
                    }
                }
            }
            return taxRateCode;
        }
    }
}
