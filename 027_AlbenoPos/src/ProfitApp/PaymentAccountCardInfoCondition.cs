/*
 * Stores one integer and acts as a condition that admits only that exact value and reports the
 * value as text.
 */
namespace Albeno.Pos.ProfitApp
{
    internal class PaymentAccountCardInfoCondition : IPaymentAccountCardInfoCondition
    {
        private readonly int id;

        internal PaymentAccountCardInfoCondition(int id)
        {
            this.id = id;
        }

        public bool Allow(int input)
        {
            // Only an exact match passes; every other input returns false.
            if (input == this.id)
            {
                return true;
            }

            return false;
        }

        public string Info()
        {
            string info = null;
            try
            {
                info = this.id.ToString();
            }
            catch
            {
                // If the conversion throws, an empty string is returned instead of null.
                info = string.Empty;
            }

            return info;
        }
    }
}
