namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Server connection settings. The server type is free text, while the logon kind is an enum.
    /// </summary>
    public interface IServerConfiguration
    {
        /// <summary>
        /// Gets or sets server type.
        /// </summary>
        string ServerType { get; set; }

        /// <summary>
        /// Gets or sets server instance name.
        /// </summary>
        string InstanceName { get; set; }

        /// <summary>
        /// Gets or sets logon type.
        /// </summary>
        LogonType Logon { get; set; }

        /// <summary>
        /// Gets or sets company code.
        /// </summary>
        int CompanyCode { get; set; }

        /// <summary>
        /// Gets or sets agent ip
        /// </summary>
        string AgentIp { get; set; }
    }
}
