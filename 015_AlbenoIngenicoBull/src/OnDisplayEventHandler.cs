namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Represents the method that will handle the OnDisplay event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="message"></param>
    public delegate void OnDisplayMessageHandler(object sender, string message);

    /// <summary>
    /// Represents the method that will handle the OnDisplay event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="message"></param>
    internal delegate void OnDisplayReceiveHandler(object sender, string message);
}
