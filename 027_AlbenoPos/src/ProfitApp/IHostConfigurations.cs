namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Returns a host configuration object and, through a property, its HostConfigurationType.
    /// </summary>
    internal interface IHostConfigurations
    {
        HostConfiguration GetHostConfiguration();
        HostConfigurationType GetHostConfigurationType { get; }
    }
}
