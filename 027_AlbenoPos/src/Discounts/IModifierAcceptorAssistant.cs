/*
 * Accept returns a bool, Deactivate takes an identifier, Reset clears, and Eot is a read-only
 * string.
 */
namespace Albeno.Pos.Discounts {
    internal interface IModifierAcceptorAssistant {
        bool Accept(string identifier);
        void Deactivate(string identifier);
        void Reset();
        string Eot { get; }
    }
}
