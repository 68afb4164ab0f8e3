/*
 * Activate takes an identifier and a card validator, Deactivate takes nothing, and IsActive is
 * read-only.
 */
namespace Albeno.Pos.Discounts {
    internal interface IModifierActivator {
        void Activate(string identifier, ILoyaltyCardValidator identifierLoyaltyCard);
        void Deactivate();
        bool IsActive { get; }
    }
}
