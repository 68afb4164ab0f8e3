/*
 * Declares the handler type for a message received as a byte array.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal delegate void MessageReceivedEventHandler(byte[] bytes);
}
