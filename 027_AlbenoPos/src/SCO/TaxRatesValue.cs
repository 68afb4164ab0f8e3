/*
 * Accumulates, for one tax rate, the gross total, tax base and tax over receipt lines whose prices
 * include tax. Each AddTotal call adds that line's gross, base and tax to running sums, which are
 * never reset. ValueBase and ValueTax return the sums at four decimals. The Fiscal properties
 * instead recompute the split from the accumulated total.
 */
using System;

namespace Albeno.Pos.SCO
{
    internal class TaxRatesValue
    {
        internal readonly int ptr;
        internal readonly int tarrif;
        internal readonly decimal rateTax;

        internal decimal _valueBase;
        internal decimal _valueTax;
        internal decimal total;
        internal string tarrifString;

        internal TaxRatesValue(int ptr, int tarrif, decimal rateTax)
        {
            this.ptr = ptr;
            this.tarrif = tarrif;
            this.rateTax = rateTax;
        }

        internal void AddTotal(decimal _price, decimal _count)
        {
            this.Calculate(_price, _count);
        }

        internal void AddTarrifString(string _tarrifString)
        {
            this.tarrifString = _tarrifString;
        }

        internal int Tarrif
        {
            get { return tarrif; }
        }

        internal string TarrifString
        {
            get { return this.tarrifString; }
        }

        internal decimal RateTax
        {
            get { return rateTax; }
        }

        internal decimal Total
        {
            get { return total; }
        }

        private void Calculate(decimal _price, decimal _count)
        {
            decimal Jedan = 1.0000M;
            decimal Sto = 100.0000M;

            // Example with price 12.10, count 2 and rate 10: k = 24.20, tax = 24.20 × (1 − 1/1.10)
            // = 2.20 and base = 22.00. total, _valueBase and _valueTax grow by those three
            // amounts.
            decimal tax = this.rateTax;
            decimal price = _price;

            // racunanje osnovice
            // racunanje poreza
            // racunanje ukupno

            // ukupno
            decimal k = decimal.Round(price * _count, 4, MidpointRounding.AwayFromZero);

            // porez
            decimal tax2Pay = decimal.Round(k * (Jedan - Jedan / (Jedan + tax / Sto)), 4, MidpointRounding.AwayFromZero);

            // osnovica
            decimal base2Pay = k - tax2Pay;

            this.total += decimal.Round(_price * _count, 4, MidpointRounding.AwayFromZero);

            this._valueBase += decimal.Round(base2Pay, 4, MidpointRounding.AwayFromZero);
            this._valueTax += decimal.Round(tax2Pay, 4, MidpointRounding.AwayFromZero);
        }

        internal decimal ValueBase
        { get { return decimal.Round(this._valueBase, 4, MidpointRounding.AwayFromZero); } }
        internal decimal ValueTax
        { get { return decimal.Round(this._valueTax, 4, MidpointRounding.AwayFromZero); } }

        internal decimal ValueBaseFiscal
        {
            get
            {
                // Example: a total of 24.20 at rate 10 gives a VAT of 10/110 × 24.20 = 2.20, so
                // the base is 22.00. Rounding to three decimals and then to two, with ties to
                // even, can differ from rounding once. For instance, 0.11451 becomes 0.115 and
                // then 0.12, whereas rounding straight to two decimals gives 0.11.
                decimal nn = rateTax / (rateTax + 100);
                decimal vat = decimal.Round(nn * this.total, 3, MidpointRounding.ToEven); ;
                vat = decimal.Round(vat, 2, MidpointRounding.ToEven);
                decimal itemTotalAmountVatExcl = this.total - vat;

                return itemTotalAmountVatExcl;
            }
        }

        internal decimal ValueTaxFiscal
        {
            get
            {
                decimal nn = rateTax / (rateTax + 100);
                // Uses the same two-step rounding as ValueBaseFiscal, so the two always add up to
                // total.
                decimal vat = decimal.Round(nn * this.total, 3, MidpointRounding.ToEven); ;
                vat = decimal.Round(vat, 2, MidpointRounding.ToEven);

                return vat;
            }
        }

        internal static string Truncate(string input, int length)
        {
            // A length at or above the input's length returns the input unchanged. A null input or
            // a negative length throws.
            if (input.Length <= length)
            {
                return input;
            }
            else
            {
                return input.Substring(0, length);
            }
        }
    }
}
