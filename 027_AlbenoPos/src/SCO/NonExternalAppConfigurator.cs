/*
 * No-op configurator: always activated, validation returns null, and IdButton is fixed at 2.
 */
namespace Albeno.Pos.SCO
{
    internal class NonExternalAppConfigurator : IExternalAppConfigurator
    {
        public bool Activated()
        { return true; }

        public Errors Validation()
        { return null; }

        public int IdButton
        { get { return 2; } }
    }
}
