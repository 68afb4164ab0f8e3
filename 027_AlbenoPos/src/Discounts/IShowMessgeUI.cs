/*
 * Contract that displays a header, a message and a footer, and returns nothing.
 */
namespace Albeno.Pos.Discounts
{
    interface IShowMessgeUI
    {
        void ShowMessage(string header, string message, string footer);
    }
}
