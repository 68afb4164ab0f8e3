/*
 * Picks the embassy setup by fiscal device. Online fiscalization takes precedence, then a TmSrb
 * device, and otherwise EmbassySetupNone is returned.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos.Hosts
{
  internal class EmbassySetupFactory
  {
    internal IEmbassySetup Create(IFiscal fiscal, Host host, decimal total)
    {
      if (fiscal.OnLineFiscalization)
      {
        return new EmbassySetupMne(host, total);
      }

      if (fiscal is TmSrb)
      {
        return new EmbassySetupSrb(host, total);
      }

      return new EmbassySetupNone();
    }
  }
}
