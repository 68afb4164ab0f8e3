namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// SCO configuration.
    /// </summary>
    public interface ISCOConfiguration
    {
        /// <summary>Gets or sets port for sco main</summary>
        int PortScoMain { get; set; }

        /// <summary>Gets or sets port for sco cancel</summary>
        int PortScoCancel { get; set; }

        /// <summary>Gets or sets port for sco posevents</summary>
        int PortScoPosEvents { get; set; }

        /// <summary>Gets or sets port for sco cancel posevents</summary>
        int PortScoCancelPosEvents { get; set; }

        /// <summary>Gets or sets password</summary>
        string ScoPassword { get; set; }

        /// <summary>Gets or sets model type</summary>
        string ScoModel { get; set; }

        /// <summary>Gets or sets barcode gate exit format</summary>
        string ScoBarCodeGateExitFormat { get; set; }
    }
}
