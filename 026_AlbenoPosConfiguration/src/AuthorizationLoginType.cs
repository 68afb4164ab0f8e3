namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Type of available login method.
    /// </summary>
    public enum AuthorizationLoginType
    {
        /// <summary>
        /// None is 0, so an unset value means no login method.
        /// </summary>
        None = 0,
        VpfrConfiguration
    }
}
