namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Supported notification types.
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// Card inserted notification.
        /// </summary>
        CardInserted = 0,

        /// <summary>
        /// Card removed notification.
        /// </summary>
        CardRemoved = 1,

        /// <summary>
        /// Pin code entry notification.
        /// </summary>
        PinEntry = 2
    }
}
