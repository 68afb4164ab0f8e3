namespace Albeno.Pos.Devices {
    /// <summary>
    /// Hands over the raw received bytes.
    /// </summary>
    internal delegate void MessageReceivedEventHandler(byte[] bytes);
}
