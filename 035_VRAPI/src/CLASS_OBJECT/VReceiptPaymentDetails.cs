/*
 * Builds the payment_type text from the receipt payments. It takes the NameLanguage of each Recap
 * payment, joins them with commas, removes the trailing comma and cuts the result to 40
 * characters. For example, Recap payments "Cash" and "Card" give "Cash,Card".
 */
using System;
using System.Collections.Generic;

namespace VR_API.CLASS_OBJECT
{
    internal class VReceiptPaymentDetails : IVReceiptPaymentDetails
    {
        public string GetPaymentsInfo(IList<PDFVReceiptPayment> payments)
        {
            string info = string.Empty;


            // A null payments list throws here, and GetRootJson catches it.
            foreach (var payment in payments)
            {
                if (payment.PdfVReceiptPaymentFlag == ENUM.PDFVReceiptPaymentFlag.Recap)
                {
                    info = info + payment.NameLanguage + ",";
                }
            }

            try
            {
                info = info.TrimEnd(',');
                if(info.Length > 40)
                {
                    info = info.Substring(0, 40);
                }
            }
            catch 
            {
                 
            }

            return info;
        }
    }
}
