namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Serial bar code reader configuration properties.
    /// </summary>
    public interface ISerialPortReaderConfiguration
    {
        /// <summary>
        /// Gets or sets port to which the reader is tied.
        /// </summary>
        int Port { get; set; }

        /// <summary>
        /// Gets or sets connection speed.
        /// </summary>
        int BaudRate { get; set; }
    }
}
