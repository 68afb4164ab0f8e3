/*
 * Delegate signature for events that deliver received bytes with their sender.
 */
namespace Albeno.Commons.Communication
{
    public delegate void BytesReceivedEventHandler(object sender, BytesEventArguments e);
}
