/*
 * Deposit-in check used without on-line fiscalization; it always reports success.
 */
namespace Albeno.Pos.Devices
{
    internal class OnLineDepositInNone : IOnLineDepositStatus
    {
        public bool DepositInOK()
        {
            return true;
        }
    }
}
