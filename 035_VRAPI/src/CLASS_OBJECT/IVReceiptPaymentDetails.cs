/*
 * Internal contract that turns a list of receipt payments into one string.
 */
using System.Collections.Generic;
using VR_API.CLASS_OBJECT;

namespace VR_API.CLASS_OBJECT
{
    interface IVReceiptPaymentDetails
    {
        string GetPaymentsInfo(IList<PDFVReceiptPayment> payments);
    }
}
