/*
 * Holds one display message with its display type and flag state. A new instance starts with an
 * empty message, an Unknown type and no flag.
 */
namespace Albeno.Pos.Devices
{
    public class MessageReceivedDisplay
    {
        public MessageReceivedDisplay()
        {
            this.Message = string.Empty;
            this.DisplayType = MessageReceivedDisplayType.Unknown;
            this.FlagState = FlagStateType.None;
        }

        public string Message { get; set; }
        public MessageReceivedDisplayType DisplayType { get; set; }
        public FlagStateType FlagState { get; set; }
    }
}
