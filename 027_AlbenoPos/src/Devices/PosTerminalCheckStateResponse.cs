/*
 * Plain result record for a card terminal state check, holding an error flag, an error code, a
 * message and a tag.
 */
namespace Albeno.Pos.Devices
{
    internal class PosTerminalCheckStateResponse
    {
        public bool HasErrorOccured { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public int Tag { get; set; }
    }
}
