/*
 * Saves the receipt PDF to a file under the configured folder and, when a connection string is
 * set, logs the outcome together with the PDF's base64 to the database. The file path is built
 * once in the constructor. Save then writes the file, and LogInDB records either the path or the
 * error and merges its own result into the returned VReceiptError.
 */
using System;
using VR_API.DATA;
using VR_API.ENUM;

namespace VR_API.CLASS_OBJECT
{
    public class SaveFilePdf : ISavePdf
    {
        IPdfDocumentApplicator pdf;
        private string path = string.Empty;
        DataObjects dObjects;
        /// <summary>
        /// Copied from the receipt's AdditionalInfo so that LogInDB can key the database row.
        /// </summary>
        Guid GUIDReceipt;
        private readonly Pdf2Base64 msError = new Pdf2Base64();


        public SaveFilePdf(IPdfDocumentApplicator pdf,
            IVReceiptConfiguration vReceiptConfiguration,
            PDFVReceipt receipt)
        {
            this.pdf = pdf;
            path = vReceiptConfiguration.PathHDD;

            // With no connection string dObjects stays null, and LogInDB then skips logging.
            if (!string.IsNullOrEmpty(vReceiptConfiguration.ConnectionString))
            {
                dObjects = new DataObjects(vReceiptConfiguration.ConnectionString);
            }

            GUIDReceipt = receipt.AdditionalInfo.GUIDReceipt;
            if (!string.IsNullOrEmpty(path))
            {
                // Adds the separator so the file name is not joined directly onto the folder name.
                if (!path.EndsWith("\\"))
                {
                    path += "\\";
                }

                // Example: PathHDD "out" and receipt number "[123]" give out\PdfR_<guid>_123.PDF.
                path = path  + "PdfR_" + GUIDReceipt.ToString() + "_" +  receipt.ReceiptInfo.ReceiptNo.TrimStart('[').TrimEnd(']') + ".PDF";

            }
        }



        public VReceiptError Save()
        {

            VReceiptError vReceiptError = new VReceiptError();
            string info = string.Empty;
            // Logged flag: -1 when the file was written, -2 when saving threw.
            int transactionFlag = -1;

            try
            {
                pdf.Save(path);
                info = path;
            }
            catch (Exception ex)
            {
                info = ex.Message;
                transactionFlag = -2;

                vReceiptError = new VReceiptError
                {
                    Message = ex.Message,
                    Ok_Web = false,
                    Ok_Sql = VReceiptSqlErrorType.SqlNone,
                    VReceiptResponseTransaction = VReceiptResponseTransactionFlag.NotAcceptedInternalError
                };
            }
            // Logging runs whether or not the file save failed.
            VReceiptError reLogInDB = LogInDB(info, transactionFlag);

            if (reLogInDB != null)
            {
                // Only Message and Ok_Sql are taken from the log result; Ok_Web and the
                // transaction flag keep the save outcome. After a successful save the message
                // starts with a space.
                vReceiptError.Message = vReceiptError.Message + " " + reLogInDB.Message;
                vReceiptError.Ok_Sql = reLogInDB.Ok_Sql;
                   
            }

            return vReceiptError;
            
        }


        /// <summary>
        /// Returns null when logging is off. Otherwise Ok_Sql says whether the stored procedure
        /// call threw, and the message holds the path or error plus any conversion or database
        /// error text.
        /// </summary>
        private VReceiptError LogInDB(string _info, int transactionFlag)
        {
            if (dObjects == null)
            {
                return null;
            }

            VReceiptSqlErrorType vReceiptSqlErrorType = VReceiptSqlErrorType.SqlOk;
            VReceiptResponseTransactionFlag vReceiptResponseTransactionFlag = VReceiptResponseTransactionFlag.None;

            string procedura = "sp_SetLayaltyTransactionForRetry";

            string PDFbase64 = string.Empty;
            string info = _info;


            // The PDF is rendered again here; a conversion failure only leaves the base64 empty
            // and appends its message to info.
            var b = msError.Converter(pdf);

            PDFbase64 = b.Data;
            info += b.MessageError;

            try
            {
                var ds = dObjects.KreirajDatasetPodaci_ConnectionString(procedura, new object[,]
                  {{ "@Pk_GuidRacunZaglavlje" , GUIDReceipt },
                   { "@MetaData"             , PDFbase64 },
                   { "@Poslato"              , true },
                   { "@TransactionFlag"      , transactionFlag },
                   { "@ErrorInfo"            , info },
                  });
            }
            catch (Exception ex)
            {
                info = info + "." + ex.Message;
                vReceiptSqlErrorType = VReceiptSqlErrorType.SqlNotOk;
                vReceiptResponseTransactionFlag = VReceiptResponseTransactionFlag.NotAcceptedInternalError;
            }
            return new VReceiptError()
            {
                Message = info,
                Ok_Web = true,
                Ok_Sql = vReceiptSqlErrorType,
                VReceiptResponseTransaction = vReceiptResponseTransactionFlag
            };


        }




    }
}
