/*
 * Pairs a parsed post response with any error text caught while posting.
 */
using VR_API.JSON;

namespace VR_API.CLASS_OBJECT
{
    public class JVReceiptResponseRootError
    {
        public JVReceiptResponseRoot JVReceiptResponse { get; set; }
        public string MessageInfo { get; set; }
    }
}
