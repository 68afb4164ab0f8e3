namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Weighing scale properties.
    /// </summary>
    public interface IScaleConfiguration
    {
        /// <summary>
        /// Gets or sets weighing scale model.
        /// </summary>
        ScaleModelType Model { get; set; }

        /// <summary>
        /// Gets or sets weighing scale port.
        /// </summary>
        int Port { get; set; }

        /// <summary>
        /// Gets or sets weighing scale baud rate.
        /// </summary>
        int BaudRate { get; set; }
    }
}
