/*
 * Receivers get only the raw byte array, with no sender argument.
 */
namespace Albeno.Commons.Communication {
    public delegate void MessageReceivedEventHandler(byte[] bytes);
}
