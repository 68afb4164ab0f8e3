namespace Albeno.Pos.Configurator.Configurations
{
    /// <summary>
    /// A login with no authorization type: no code opens it.
    /// </summary>
    internal class AuthorizationLoginNone : IAuthorizationLoginManager
    {
        public bool Validated(string code)
        {
            return false;
        }

        public string Tag
        {
            get { return "(no authorization)"; }
        }
    }
}
