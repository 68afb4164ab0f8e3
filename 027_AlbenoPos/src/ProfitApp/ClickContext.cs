/*
 * Tells a normal click, 0, from one in the direct-cards context, 1.
 */
namespace Albeno.Pos.ProfitApp
{
    public enum ClickContext
    {
        Normal = 0,
        DirectCards = 1
    }
}
