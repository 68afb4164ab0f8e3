/*
 * Implicit values 0 to 3, so Unknown is the default value.
 */
namespace Albeno.Pos.Devices
{
    public enum MessageReceivedDisplayType
    {
        Unknown,
        Info,
        Error,
        Dialog,
    }
}
