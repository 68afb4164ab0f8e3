namespace Albeno.Ixnenor.Cs300.Core
{
    /// <summary>
    /// Bytes that open a request. Every request opens with EOT (0x04), as UnitDataSerializer writes
    /// it; the other serializers name that byte ENQ. STX follows it in framed requests.
    /// </summary>
    internal enum StartCharacter : byte
    {
        ENQ = 0x04,
        STX = 0x02
    }
}
