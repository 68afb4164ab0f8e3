/*
 * Supports card info painting by measuring padded text width and by finding a loyalty card club's
 * name from its benefit code in the host user's point collection.
 */
using Albeno.Pos.Hosts;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Albeno.Pos.ProfitApp
{
  internal class SuperCardInfoPaintHelper : ISuperCardInfoPaintHelper
  {
    private readonly Host host;
    internal SuperCardInfoPaintHelper(Host host) {
      this.host = host;
    }

    public float GetWidthMeasurestring(string text, Font font)
    {
      // Adds 5 px of padding, so text measuring 100 px wide returns 105.
      return TextRenderer.MeasureText(text, font).Width + 5f;
    }

    public string GetCardClub(string Sifra)
    {
      try
      {
          if (host.User.Point.CollectionCardClub != null)
          {
              // First throws when no club matches, and the catch turns that into an empty string.
              LoyaltyCardClub LCC = host.User.Point.CollectionCardClub.First<LoyaltyCardClub>(p => p.SifraBenefitPopust.Sifra == Sifra);
              if (LCC != null && LCC.Id > 0 )
                  return LCC.Naziv;

          }
      }
      catch
      {
        return string.Empty;
      }

      return string.Empty;
    }
  }
}
