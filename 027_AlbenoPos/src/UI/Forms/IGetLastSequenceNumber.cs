namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Returns the last sequence number as a ushort, so it ranges from 0 to 65535.
    /// </summary>
    internal interface IGetLastSequenceNumber
    {
        ushort SequenceNumber();
    }
}
