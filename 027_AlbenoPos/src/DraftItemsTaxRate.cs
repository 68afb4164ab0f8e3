using Albeno.Pos.SCO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Albeno.Pos
{
    /// <summary>
    /// Groups the draft items by tariff and sums each group's tax. Only items whose DateUser year
    /// is 2000 or earlier are counted.
    /// </summary>
    class DraftItemsTaxRate
    {
        //moja lista sa poreskim stopama i vrednostima svake stope
        List<TaxRatesValue> taxRates;
        internal DraftItemsTaxRate(DraftItemCollection draftItemCollection)
        {
            // A null collection returns early and leaves taxRates null, so TotalTaxer would then
            // throw when it reads the list.
            if (draftItemCollection == null) //ne bi trebalo da se desi nikad
            {
                return;
            }

            taxRates = new List<TaxRatesValue>();

            foreach (DraftItem ditem in draftItemCollection)
            {
                if (ditem.DateUser.Year <= 2000)
                {
                    //proveravam da li u listi mojih poreza postoji vec ta poreska stopa 
                    List<TaxRatesValue> rates = taxRates.Where(item => item.tarrif == ditem.Fiscal.Tariff).ToList();
                    if (rates.Count == 0)
                    {
                        // The new rate gets the next 1-based index. Its tax percentage comes from
                        // the first item seen with that tariff.
                        taxRates.Add(new TaxRatesValue(taxRates.Count + 1,ditem.Fiscal.Tariff,ditem.TaxPercentage));
                    }
                    //sad imam mesto da upisem taj tarrif!
                    rates = taxRates.Where(item => item.tarrif == ditem.Fiscal.Tariff).ToList();
                    // Exactly one entry per tariff exists at this point, so rates[0] is always
                    // present.
                    rates[0].AddTotal(ditem.Fiscal.Price, ditem.Count);
                }
            }
        }
        internal decimal TotalTaxer
        {
            get {
                decimal total = 0M;
                total = taxRates.Sum(x => x.ValueTax);
                // A negative sum is reported as zero. Otherwise the sum is rounded to 2 places
                // with halves away from zero, so 1.005 becomes 1.01.
                if (total >= 0)
                {
                    total = Decimal.Round(total, 2, MidpointRounding.AwayFromZero);
                }
                else
                {
                    total = 0M;
                }
                return total;
            }
        }
    }
}
