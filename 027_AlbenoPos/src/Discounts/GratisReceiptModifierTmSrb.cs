/*
 * Marks every draft item's fiscal name with a fixed prefix whenever the draft is reported
 * modified.
 */
namespace Albeno.Pos.Discounts
{
    internal class GratisReceiptModifierTmSrb : IGratisReceiptModifier
    {
        private const string PrefixOnDraftItemName = "00:";

        public void OnDraftModified(Draft draft)
        {
            foreach (DraftItem draftItem in draft.Items)
            {
                // The prefix is added again on every call, whether or not the name already has it.
                draftItem.Fiscal.Name = string.Format("{0}{1}", PrefixOnDraftItemName, draftItem.Fiscal.Name);
            }
        }
    }
}
