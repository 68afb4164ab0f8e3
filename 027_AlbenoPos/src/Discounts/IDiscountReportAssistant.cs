/*
 * AddMessage takes an int and a text; Show returns a string.
 */
namespace Albeno.Pos.Discounts {

    internal interface IDiscountReportAssistant {
        void AddMessage(int ptr, string message);
        string Show();
    }
}
