
/*
 * Adds property items to a draft's property collection, keeping the first item stored for each
 * property type.
 */
namespace Albeno.Pos
{
    /// <summary>
    /// Set draft property item value rules.
    /// </summary>
    internal class DraftPropertyItems : IDraftPropertyItemsSet
    {
        private Draft draft;
        internal DraftPropertyItems(Draft draft)
        {
            this.draft = draft;
        }

        public void ItemSet(DraftPropertyItem item)
        {
            // A later item of an existing type is dropped without logging.
            if (!draft.PropertyItemCollection.ContainsKey(item.ItemType))
            {
                draft.PropertyItemCollection.Add(item.ItemType, item);
            }
        }
    }
}
