/*
 * Checks whether the tax-free embassy option may be used: the sector needs a tax-free payment type
 * and the receipt total must be non-zero.
 */
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.Hosts
{
  internal class EmbassySetupValidate : IEmbassySetupValidate
  {
    private Host host;

    private decimal total;

    internal EmbassySetupValidate(Host host, decimal total)
    {
      this.host = host;
      this.total = total;
    }

    /// <summary>
    /// Returns null when both checks pass. The payment check runs first, so a missing payment type
    /// is reported even when the total is also zero.
    /// </summary>
    public Errors Validate()
    {
      if (host.User.Point.Sector.PaymentTaxFree == null)
      {
        return new Errors("Ne postoji definisana vrsta plaćanja za oslobođenje od poreza, opcija nije dostupna.");
      }

      if (total == 0M)
      {
        return new Errors("Ne postoje stavke na računu, opcija nije dostupna.");
      }

      return null;
    }
  }
}
