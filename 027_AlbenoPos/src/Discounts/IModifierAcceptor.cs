/*
 * Accept returns ModifierAcceptorInfo for an identifier and extension; Deactivate takes the
 * identifier.
 */
namespace Albeno.Pos.Discounts {
    internal interface IModifierAcceptor {
        ModifierAcceptorInfo Accept(string identifier, IModifierAcceptorExtension extension);
        void Deactivate(string identifier);
    }
}
