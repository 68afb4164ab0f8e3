/*
 * Single predicate: Allow takes an int originOff and returns whether it passes.
 */
namespace Albeno.Pos.Discounts
{
    interface ITradeItemConditionReceiptModifier
    {
        bool Allow(int originOff);
    }
}
