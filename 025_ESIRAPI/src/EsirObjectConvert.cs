/*
 * Converts the device's status response into Taxes lists and looks up rates in the current
 * configuration. GetTaxList puts the current rate set first and then adds each historical set
 * whose validFrom differs from the current one, rounding every rate to two decimals with midpoint
 * away from zero, so 19.995 becomes 20.00. The two lookups walk Configuration.GetAllTaxes and
 * search only entries marked Current.
 */
using System;
using System.Collections.Generic;
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
  internal class EsirObjectConvert
  {
    internal static List<Taxes> GetTaxList(GetStatusResponse statResp)
    {
      // A missing response or missing current rates yields an empty list rather than null.
      if (statResp == null || statResp.currentTaxRates == null) return new List<Taxes>();
      List<Taxes> taxList = new List<Taxes>();
      Taxes taxCurrent = new Taxes();
      taxCurrent.ValidFrom = statResp.currentTaxRates.validFrom;
      taxCurrent.Current = true;
      taxCurrent.TaxGroups = new List<TaxGroup>();
      foreach (TaxCategorySDC taxGrp in statResp.currentTaxRates.taxCategories)
      {
        TaxCategorySDC taxGroup = taxGrp;
        TaxGroup grp = new TaxGroup();
        grp.Name = taxGroup.name;
        List<Tax> lstTax = new List<Tax>();
        foreach (TaxRate taxRate in taxGroup.taxRates)
        {
          TaxRate rate = taxRate;
          // Rounding example: 9.995 becomes 10.00, and 20.004 becomes 20.00.
          lstTax.Add(new Tax() { FiscalLabel = rate.label, Rate = decimal.Round(rate.rate, 2, MidpointRounding.AwayFromZero) });
        }
        grp.Taxes = lstTax;
        taxCurrent.TaxGroups.Add(grp);
      }
      taxList.Add(taxCurrent);

      {
        foreach (TaxRateGroupSDC taxTgpR in statResp.allTaxRates)
        {
          TaxRateGroupSDC taxRateGroup = taxTgpR;
          // Skips the set with the same validFrom as the current rates, so it does not appear
          // twice.
          if (taxRateGroup.validFrom == statResp.currentTaxRates.validFrom) { continue; }
          Taxes taxHistory = new Taxes();
          taxHistory.ValidFrom = taxRateGroup.validFrom;
          taxHistory.Current = false;
          taxHistory.TaxGroups = new List<TaxGroup>();
          foreach (TaxCategorySDC taxTGP in taxRateGroup.taxCategories)
          {
            TaxCategorySDC taxGroup = taxTGP;
            TaxGroup grp = new TaxGroup();
            grp.Name = taxGroup.name;
            List<Tax> lstTax = new List<Tax>();
            foreach (TaxRate taxRat in taxGroup.taxRates)
            {
              TaxRate rate = taxRat;
              lstTax.Add(new Tax() { FiscalLabel = rate.label, Rate = decimal.Round(rate.rate, 2, MidpointRounding.AwayFromZero) });
            }
            grp.Taxes = lstTax;
            taxHistory.TaxGroups.Add(grp);
          }
          taxList.Add(taxHistory);
        }
        return taxList;
      }
    }

    /// <summary>
    /// Matches labels without regard to case and returns the first match across groups, or null
    /// when none matches.
    /// </summary>
    internal static Tax GetCurrentTaxByLabel(string label)
    {
      foreach (Taxes taxes in Configuration.GetAllTaxes)
      {
        if (taxes.Current)
        {
          foreach (TaxGroup taxGrp in taxes.TaxGroups)
          {
            foreach (Tax taxR in taxGrp.Taxes)
            {
              if (taxR.FiscalLabel.ToUpper() == label.ToUpper())
                return taxR;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the first tax in the first current group named VAT-EXCL, ignoring case. It returns
    /// null when no such group exists or the group has no taxes.
    /// </summary>
    internal static Tax GetCurrentTaxFree()
    {
      foreach (Taxes taxes in Configuration.GetAllTaxes)
      {
        if (taxes.Current)
        {
          foreach (TaxGroup taxGrp in taxes.TaxGroups)
          {
            foreach (Tax taxR in taxGrp.Taxes)
            {
              if (taxGrp.Name.ToUpper() == "VAT-EXCL")
                return taxR;
            }
          }
        }
      }
      return null;
    }
  }
}
