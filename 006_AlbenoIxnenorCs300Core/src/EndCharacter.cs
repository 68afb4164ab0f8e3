namespace Albeno.Ixnenor.Cs300.Core
{
    /// <summary>
    /// Control bytes that frame the rest of a request or reply.
    /// </summary>
    internal enum EndCharacter : byte
    {
        STX = 0x02,
        ETX = 0x03,
        ENQ = 0x05,
        ACK = 0x06,
        NAK = 0x15,
        ESC = 0x1B
    }
}
