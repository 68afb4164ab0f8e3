/*
 * Handles draft-modified notices by leaving the draft unchanged.
 */
namespace Albeno.Pos.Discounts
{
    internal class GratisReceiptModifierNull : IGratisReceiptModifier
    {
        public void OnDraftModified(Draft draft)
        {
        }
    }
}
