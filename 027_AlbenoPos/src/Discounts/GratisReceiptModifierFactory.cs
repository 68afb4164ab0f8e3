/*
 * Returns the prefixing gratis modifier only for a TmSrb fiscal device with model 1; any other
 * case gets a modifier that does nothing.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos.Discounts
{
    internal class GratisReceiptModifierFactory
    {
        internal static IGratisReceiptModifier Create(IFiscal fiscal, int model)
        {
            if(fiscal is TmSrb && model == 1)
            {
                return new GratisReceiptModifierTmSrb();
            }
            return new GratisReceiptModifierNull();
        }
    }
}
