/*
 * Report takes an int and a message, the same shape as AddMessage.
 */
namespace Albeno.Pos.Discounts {
    internal interface IDiscountReporter {
        void Report(int ptr, string message);
    }
}
