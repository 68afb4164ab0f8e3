/*
 * Shared base for unsolicited terminal messages, built with fixed base flags false and true.
 */
namespace Dratetia.ePay.Messages.Async
{
    public abstract class ePayAsyncMsgBase : ePayResponseBase, IePayAsnycMessage
    {

        internal ePayAsyncMsgBase()
            : base(false, true)
        {
        }
    }
}
