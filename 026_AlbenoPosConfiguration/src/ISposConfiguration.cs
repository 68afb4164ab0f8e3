namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Self Pos Service configuration.
    /// </summary>
    public interface ISposConfiguration
    {
        /// <summary>
        /// Host of the self till service.
        /// </summary>
        string Hostname { get; set; }

        int DepartmentCode { get; set; }
    }
}
