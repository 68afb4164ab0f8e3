namespace Albeno.Pos.Configurator.Configurations
{
    /// <summary>
    /// Checks the code typed into AuthorizationLogin; Tag is shown when the code is refused.
    /// </summary>
    internal interface IAuthorizationLoginManager
    {
        bool Validated(string code);
        string Tag { get; }
    }
}
