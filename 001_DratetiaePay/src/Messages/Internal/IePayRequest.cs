/*
 * Internal request contract: a settable terminal name and string encoding.
 */
namespace Dratetia.ePay.Messages.Internal
{
    interface IePayRequest
    {
        string TerminalName { get; set; }
        string Encode();
    }
}
