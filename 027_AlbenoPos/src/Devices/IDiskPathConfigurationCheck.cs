/*
 * Enum for how draft items are reordered, and a contract that validates a disk path and returns an
 * Errors value.
 */
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    public enum DraftItemCollectionReorderType
    {
        None,
        VoidedItemsOnTop
    }

    internal interface IDiskPathConfigurationCheck
    {
        Errors Validate(string path);
    }
}
