/*
 * Takes a Draft and returns nothing.
 */
namespace Albeno.Pos.Discounts {
    internal interface IGratisReceiptModifier{
        void OnDraftModified(Draft draft);
    }
}
