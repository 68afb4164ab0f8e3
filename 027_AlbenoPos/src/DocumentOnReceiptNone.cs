/*
 * Receipt-finish handler that does nothing and always reports no error by returning null.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    class DocumentOnReceiptNone : IDocumentOnReceipt
    {
        public Errors DocumentFinish(decimal Total)
        {
            return null;
        }
    }
}
