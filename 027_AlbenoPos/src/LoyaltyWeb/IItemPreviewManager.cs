/*
 * Exposes a read-only list of ItemPreview entries.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    using System.Collections.Generic;

    interface IItemPreviewManager
    {
        IList<ItemPreview> ItemsPreview { get; }
    }
}
