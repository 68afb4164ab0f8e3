/*
 * Contract with one OnReverseClear callback that takes no arguments and returns nothing.
 */
namespace Albeno.Pos.Discounts;

    internal interface IReceiptModifierInitializator
    {
        void OnReverseClear();
    }
