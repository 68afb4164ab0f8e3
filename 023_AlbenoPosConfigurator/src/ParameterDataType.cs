namespace Albeno.Pos.Configurator {
    /// <summary>
    /// The @Tip a custom system value is stored under: a string value goes to the till's keys (1, as
    /// ConfigurationDomainType.Pos), where the till reads eft.TID.
    /// </summary>
    internal static class ParameterDataType {
        public const int String = 1;
    }
}
