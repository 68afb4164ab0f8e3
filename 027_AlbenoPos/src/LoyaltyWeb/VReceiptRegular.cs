/*
 * Plain executor that hands the caller's receipt to the raw PDF generator and renders it when
 * asked.
 */
using VR_API;
using VR_API.PDF;
using VR_API.CLASS_OBJECT;

namespace Albeno.Pos.LoyaltyWeb
{
    class VReceiptRegular : IVReceiptExecutor
    {
        VR_API.PDF.PDF_RAW_v3 PDF_V1;
        /// <summary>
        /// The generator formats numbers with the current culture's number format, taken at
        /// construction.
        /// </summary>
        internal VReceiptRegular()
        {
            PDF_V1 = new VR_API.PDF.PDF_RAW_v3(System.Globalization.NumberFormatInfo.CurrentInfo);
        }

        /// <summary>
        /// Nothing to configure: the card number, settings and helper are unused here.
        /// </summary>
        public void Configuration(string cardNumber, IVReceiptConfiguration configuration, VReceiptHelper vReceiptHelper)
        {

        }

        public void Init(PDFVReceipt vReceipt, Draft draft, Albeno.Pos.Hosts.Host host)
        {
            PDF_V1.PDF_RAW_v3_Init(vReceipt);
        }

        public VR_API.CLASS_OBJECT.MemoryStreamError OnGeneratePdf2Base64()
        {
            return PDF_V1.GeneratePdf2Base64();
        }
    }
}
