using System;

namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// Accepts every discount. Nothing needs releasing, because each discount is handled per
    /// modifier.
    /// </summary>
    internal class BarcodeBillDiscountAcceptorAssistantAll : IModifierAcceptorAssistant
    {
        public bool Accept(string identifier)
        {
            return true;
        }

        public void Deactivate(string identifier)
        {
            // ne radi nista, popust je na nivou pojedinacnog modifikatora
        }

        public void Reset()
        {
            // ne radi ni s ovim nista
        }

        public string Eot
        {
            get { return Environment.NewLine; }
        }
    }
}
