/*
 * Picks ButtonLayoutHelperTorlevikShorts only when SCO.Configuration.JE_SCO is false and the
 * layout static item equals 1; otherwise it picks the default helper.
 */
using Albeno.Pos.Hosts;
namespace Albeno.Pos
{
    class ButtonLayoutHelperFactory
    {
        internal IButtonLayoutHelper Create(Host host)
        {
            if (!SCO.Configuration.JE_SCO && host.StaticItems.GetInteger(StaticItemType.ModelButtonReceiptListLayout) == 1)
            {
                return new ButtonLayoutHelperTorlevikShorts(host);
            }
           return new ButtonLayoutHelperDefault(host);
        }
    }
}
