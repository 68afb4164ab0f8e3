/*
 * Implements IOnMessageReceivedInform by declaring the OnMessageReceived event for subscribers.
 */
namespace ESIR_API
{
  using Albeno.Fiscal.Srb;

  public class OnMessageReceivedInform : IOnMessageReceivedInform
  {
    public event OnMessageReceivedHandler OnMessageReceived;
  }
}
