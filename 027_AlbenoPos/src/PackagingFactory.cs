/*
 * Returns PackagingNone in SCO mode or when the point's automatic packaging charge setting is 0,
 * and returns PackagingDialog otherwise.
 */
namespace Albeno.Pos
{
    internal class PackagingFactory
    {
        internal static IPackaging Create(Hosts.Host host, System.Windows.Forms.IWin32Window owner)
        {
            if (SCO.Configuration.JE_SCO || host.User.Point.StaticItems.GetInteger(Hosts.StaticItemType.EnableAutomaticPackagingCharge) == 0)
            {
                return new PackagingNone();
            }

            return new PackagingDialog(host, owner);
        }
    }
}
