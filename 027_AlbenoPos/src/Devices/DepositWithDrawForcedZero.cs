/*
 * Supplies a zero withdrawal amount with no error and no prompt.
 */
namespace Albeno.Pos.Devices
{
    class DepositWithDrawForcedZero : IDepositWithDrawForcedWrapper
    {
        public DepositWithDrawForced DepositWithDraw()
        {
            return new DepositWithDrawForced(0);
        }
    }
}
