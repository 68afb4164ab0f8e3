/*
 * Used without on-line fiscalization; Validate does nothing and returns null.
 */
namespace Albeno.Pos.Devices
{
    internal class OnLineDepositUpdateNone : IOnLineDepositUpdate
    {
        public Errors Validate()
        {
            return null;
        }
    }
}
