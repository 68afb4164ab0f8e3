/*
 * Chooses how a finished receipt PDF is stored, based on the configured storage type, after
 * stamping document info and security on it.
 */
using VR_API.ENUM;

namespace VR_API.CLASS_OBJECT
{
    public class PdfSaveFactory
    {
        public static ISavePdf Create(IVReceiptConfiguration vReceiptConfiguration, IPdfDocumentApplicator pdfApplicator,  PDFVReceipt receipt)
        {
            // These run before the choice is made, so even the None strategy receives a stamped
            // document.
            pdfApplicator.ApplyInfo();
            pdfApplicator.ApplySecurity();

            if (vReceiptConfiguration.StorageType== VReceiptStorageType.SaveAsFile)
                return new SaveFilePdf(pdfApplicator, vReceiptConfiguration, receipt);

            if(vReceiptConfiguration.StorageType== VReceiptStorageType.None)
                return new SaveFileNone();

            // Any storage type other than SaveAsFile or None is handled by SendFile.
            return new SendFile(pdfApplicator, receipt, vReceiptConfiguration);
        }


    }
}
