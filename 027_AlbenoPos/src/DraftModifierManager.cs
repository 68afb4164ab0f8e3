/*
 * Stores the point's EnableRealTimeDiscount flag statically when Initialization runs; ModifyDraft
 * reads false before that.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    internal class DraftModifierManager
    {
        private static bool modifyDraft;

        internal static void Initialization(Host host)
        {
            modifyDraft = host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableRealTimeDiscount);
        }

        internal static bool ModifyDraft { get { return modifyDraft; } }
    }
}
