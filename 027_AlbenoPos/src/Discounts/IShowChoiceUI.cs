/*
 * Contract that presents a message and a footer and returns the user's choice as a bool.
 */
namespace Albeno.Pos.Discounts
{
    interface IShowChoiceUI
    {
        bool AskForChoice(string message,string footer);
    }
}
