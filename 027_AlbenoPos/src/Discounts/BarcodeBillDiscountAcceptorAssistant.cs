/*
 * Allows one barcode bill discount at a time. Accept succeeds only while nothing is held, whatever
 * the identifier, and Deactivate or Reset release it.
 */
namespace Albeno.Pos.Discounts
{
    internal class BarcodeBillDiscountAcceptorAssistant : IModifierAcceptorAssistant
    {
        private bool accepted;

        public bool Accept(string identifier)
        {
            if (accepted)
                return false;

            accepted = true;

            return true;
        }

        public void Deactivate(string identifier)
        {
            accepted = false;
        }

        public void Reset()
        {
            accepted = false;
        }

        public string Eot { get { return string.Empty; } }
    }
}
