namespace Albeno.Pos.Configurator.Configurations
{
    /// <summary>
    /// The service code that opens the VPFR settings. The code is not in the tree, and no key is made
    /// for it here, so every code is refused.
    /// </summary>
    internal class AuthorizationLoginVpfr : IAuthorizationLoginManager
    {
        public bool Validated(string code)
        {
            return false;
        }

        public string Tag
        {
            get { return "(VPFR configuration)"; }
        }
    }
}
