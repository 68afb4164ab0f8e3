/*
 * Picks the withdrawal source: a fixed zero amount when the point's DisableForcedDepositWithDraw
 * flag is set, otherwise the input dialog.
 */
namespace Albeno.Pos.Devices
{
    class DepositWithDrawForcedFactory
    {
        internal IDepositWithDrawForcedWrapper Create(Hosts.Host host)
        {
            if (host.User.Point.StaticItems.GetBoolean(Hosts.StaticItemType.DisableForcedDepositWithDraw))
            {
                return new DepositWithDrawForcedZero();
            }

            return new DepositWithDrawForcedDialog();
        }
    }
}
