/*
 * Sends a receipt PDF as a JSON document. It converts the PDF to base64, wraps it with receipt
 * metadata, posts it when the storage type is LocalWebRequest, and stores the JSON and the
 * response outcome in the database through Sql. The web and database results are tracked
 * separately in the returned VReceiptError, and the database write is attempted even after a
 * failed post. For other storage types a fixed, locally built response is stored instead of
 * posting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VR_API.DATA;
using VR_API.ENUM;
using VR_API.JSON;
using VR_API.ONLINE;

namespace VR_API.CLASS_OBJECT
{
    public class SendFile : ISavePdf
    {
        IPdfDocumentApplicator pdf;
        PDFVReceipt receipt;
        IVReceiptConfiguration vReceiptConfiguration;
        /// <summary>
        /// Built from the configured connection string even when that string is empty, unlike in
        /// SaveFilePdf.
        /// </summary>
        Sql Sql;
        IVReceiptPaymentDetails VReceiptPaymentDetails;
        private readonly Pdf2Base64 msError = new Pdf2Base64();


        public SendFile(IPdfDocumentApplicator pdf, 
           PDFVReceipt receipt, 
           IVReceiptConfiguration vReceiptConfiguration)
        {
            this.pdf = pdf;
            this.receipt = receipt;
            this.vReceiptConfiguration = vReceiptConfiguration;
           
            Sql = new Sql(vReceiptConfiguration.ConnectionString);
        }


        /// <summary>
        /// A conversion failure ends here with StructuralError and no database write; on success
        /// the base64 text moves on to be sent.
        /// </summary>
        public VReceiptError Save()
        {
         
            var PdfConverter = msError.Converter(pdf);

            // Success is signalled by MessageError being exactly empty.
            if(PdfConverter.MessageError == string.Empty)
            {
                return VReceiptMetaDataSender(PdfConverter.Data  , vReceiptConfiguration.StorageType);
             
            }
            return new VReceiptError() 
            { 
               Message = PdfConverter.MessageError,
               Ok_Sql = VReceiptSqlErrorType.SqlNone,
               Ok_Web = false,
               VReceiptResponseTransaction =  VReceiptResponseTransactionFlag.StructuralError
            };
        

        }

        private VReceiptError VReceiptMetaDataSender(string PDFbase64, VReceiptStorageType storageType)
        {
          
            // A null root means that building the payload threw.
            JVReceiptRoot jsonRoot = GetRootJson(PDFbase64);
            if (jsonRoot == null)
            {
                JVReceiptResponseRoot jvReceiptResponseRootNull = new JVReceiptResponseRoot();
                // In this case the raw base64 PDF, not JSON, is stored as not sent. The empty
                // response root has no status, so Sql stores transaction flag 99, which
                // GetVReceiptJSON later reads as Posalji false.
                var resultSqlWriterNull = Sql.SetVReceiptJSON(receipt.AdditionalInfo.GUIDReceipt, PDFbase64, false, jvReceiptResponseRootNull,
                    "PDFVReceipt object is not defined (null)");

                VReceiptSqlErrorType fgsNull = VReceiptSqlErrorType.SqlOk;
                // SetVReceiptJSON returns 0 on success and 27 when the write failed.
                if (resultSqlWriterNull > 0)
                {
                    fgsNull = VReceiptSqlErrorType.SqlNotOk;
                }
                return new VReceiptError
                {
                    Message = "PDFVReceipt object is not defined (null)",
                    Ok_Web = false,
                    Ok_Sql = fgsNull,
                    VReceiptResponseTransaction = VReceiptResponseTransactionFlag.StructuralError
                };

            }


            // Only the web validation sets ok_web to true, so the branch that does not post
            // reports Ok_Web false.
            bool ok_web = false;
            VReceiptSqlErrorType ok_sql = VReceiptSqlErrorType.SqlNone;

            string oks = string.Empty;
            Guid GUIDReceipt = receipt.AdditionalInfo.GUIDReceipt;
            VReceiptResponseTransactionFlag vReceiptResponseTransactionFlag = VReceiptResponseTransactionFlag.None;

            JVReceiptResponseRoot jvReceiptResponseRoot = null;
            // Despite its name, this holds the serialized JSON. It stays empty if serialization
            // throws, and that empty text is then what gets stored.
            string jsonRootDeserialize = string.Empty;
            string jsonRootDeserializeError = string.Empty;

            try
            {
                jsonRootDeserialize = Newtonsoft.Json.JsonConvert.SerializeObject(jsonRoot);

                   
                // Only LocalWebRequest posts; every other storage type that reaches this point
                // stores a locally built response.
                if (storageType == VReceiptStorageType.LocalWebRequest)
                {
                    // RestRequestPost catches its own errors and then returns a null response
                    // carrying the message.
                    JVReceiptResponseRootError jvReceiptResponseRootError = RestRequestPost(jsonRootDeserialize); 

                    jvReceiptResponseRoot = jvReceiptResponseRootError.JVReceiptResponse;
                    // RequestCheckOK turns the response, which may be null, into the web flag, the
                    // message and the transaction flag.
                    var reValidationWeb = new RequestPost(this.vReceiptConfiguration).RequestCheckOK(jvReceiptResponseRoot);
                    ok_web = reValidationWeb.Ok_Web;
                    oks = reValidationWeb.Message;
                    // The post error is appended after a period: check text "A" and post error "B"
                    // give "A.B".
                    if(!string.IsNullOrEmpty(jvReceiptResponseRootError.MessageInfo))
                        oks = oks + "." + jvReceiptResponseRootError.MessageInfo;

                    vReceiptResponseTransactionFlag = reValidationWeb.VReceiptResponseTransaction;
                }
                else
                {
                    // Its status is non-empty and its first transaction_flag is 100, so 100 is the
                    // flag Sql stores.
                    jvReceiptResponseRoot = DummyForBOJVReceiptResponseRoot();
                }
            }
            catch (Exception ex)
            {
                // jvReceiptResponseRoot stays null unless it was set before the throw, and Sql
                // records a null response as flag 97.
                ok_web = false;
                vReceiptResponseTransactionFlag = VReceiptResponseTransactionFlag.StructuralError;
                oks = ex.Message;
            }



           
            try
            {
                // Runs whatever the web result was, so every attempt leaves a database row.
                var resultSqlWriter = Sql.SetVReceiptJSON(GUIDReceipt, jsonRootDeserialize, ok_web, jvReceiptResponseRoot, oks);

                // 0 means success; any other value, which Sql returns as 27, means the write
                // failed.
                if (resultSqlWriter == 0)
                {
                    ok_sql = VReceiptSqlErrorType.SqlOk;
                }
                else
                {
                    ok_sql = VReceiptSqlErrorType.SqlNotOk;
                }


            }
            catch (Exception ex)
            {
                jsonRootDeserializeError = ex.Message;
                ok_sql = VReceiptSqlErrorType.SqlNotOk;
            }

            //ovde da se dodaju oks i jsonRootDeserializeError u poruku 
            string info = string.Empty;
            // Example: oks "A" with no SQL error gives "A."; empty oks with SQL error "E" gives
            // "E".
            if(!string.IsNullOrEmpty(oks))
                oks += ".";
            info =  oks  + jsonRootDeserializeError;

            return new VReceiptError
            {
                Message = info,
                Ok_Sql = ok_sql,
                Ok_Web = ok_web,
                VReceiptResponseTransaction = vReceiptResponseTransactionFlag
            };
        }


        /// <summary>
        /// Builds the JSON payload from the receipt. Any exception, such as a null AdditionalInfo,
        /// ReceiptInfo or Payments, makes it return null, so the caller stores the raw PDF instead.
        /// </summary>
        private JVReceiptRoot GetRootJson( string PDFbase64)
        {
            try
            {


                JVReceiptRoot rootJson = new JVReceiptRoot();

                string userCardNumber = receipt.AdditionalInfo.LoyaltyCardNumber;

                string receiptNumber = receipt.ReceiptInfo.ReceiptNo;

                var receiptCreated = receipt.ReceiptInfo.ReceiptDateTime;

                // The transaction time is the moment of sending, not the time of the receipt.
                string transactionTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

                string receiptStoreId = receipt.AdditionalInfo.SectorId;
                string receiptStoreName = receipt.AdditionalInfo.SectorName;
                // The custom format uses the current culture's decimal separator and drops a zero
                // integer part: 12.5 gives "12.5000", and 0.5 gives ".5000".
                string receiptAmount = receipt.AdditionalInfo.ReceiptTotal.ToString("#.0000");

                string loyaltyPoint = receipt.AdditionalInfo.LoyaltyPoint;

                this.VReceiptPaymentDetails = new VReceiptPaymentDetails();

                // The joined names of the Recap payments, cut to 40 characters.
                string paymentType = VReceiptPaymentDetails.GetPaymentsInfo(receipt.Payments);

                // A ".000" suffix and the local offset at that time are appended.
                // Example: 2020-03-01T10:15:00.000+01:00.
                string receiptCreatedString = receiptCreated.ToString("yyyy-MM-ddTHH:mm:ss") + ".000" + receiptCreated.ToString("zzz");
                // Uses the same format as receipt_created, with DateTime.Now read again to get the
                // offset.
                string transactionTimeString = transactionTime + ".000" + DateTime.Now.ToString("zzz");

                //set new values
                rootJson.document_id = receipt.AdditionalInfo.GUIDReceipt.ToString();
                rootJson.document_type = "bill";
                // The PDF travels in document_file, not in this field.
                rootJson.data = string.Empty;

                JVReceiptDocumentFile jVReceiptDocumentFile = new JVReceiptDocumentFile();
                jVReceiptDocumentFile.type = "application/pdf";
                jVReceiptDocumentFile.encoding = "base64";
                jVReceiptDocumentFile.data = PDFbase64;

                JVReceiptMetadata jVReceiptMetadata = new JVReceiptMetadata();
                jVReceiptMetadata.pan = userCardNumber;
                jVReceiptMetadata.receipt_id = receiptNumber;
                jVReceiptMetadata.receipt_type = "2";
                jVReceiptMetadata.receipt_created = receiptCreatedString;
                jVReceiptMetadata.store_id = receiptStoreId;
                jVReceiptMetadata.store_name = receiptStoreName;
                jVReceiptMetadata.receipt_amount = receiptAmount;
                jVReceiptMetadata.credit_points = loyaltyPoint;
                jVReceiptMetadata.payment_type = paymentType;
                jVReceiptMetadata.transaction_type = "LPC";
                jVReceiptMetadata.transaction_time = transactionTimeString;
                // slip_id repeats the receipt number.
                jVReceiptMetadata.slip_id = receiptNumber;

                rootJson.document_file = jVReceiptDocumentFile;
                rootJson.metadata = jVReceiptMetadata;

                // These three flags are fixed values and are not taken from configuration.
                rootJson.is_test = true;
                rootJson.send_to_cde = false;
                rootJson.send_to_imis = true;

                return rootJson;
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// For BackOfficeWebRequest this returns a null response with no message and does not post.
        /// Otherwise it wraps the payload in brackets, so it posts as a one-element JSON array, and
        /// any exception becomes a null response carrying the message.
        /// </summary>
        private JVReceiptResponseRootError RestRequestPost(string stringPayload)
        {
            if (vReceiptConfiguration.StorageType == VReceiptStorageType.BackOfficeWebRequest)
                return new JVReceiptResponseRootError() { JVReceiptResponse = null, MessageInfo = string.Empty };
            try
            {

                RequestPost requestPost = new RequestPost(vReceiptConfiguration);
                return requestPost.CallRestClient("[" + stringPayload + "]");
                
            }
            catch(Exception ex)
            {
                return new JVReceiptResponseRootError() { JVReceiptResponse = null, MessageInfo = ex.Message };
            }
        }


        /// <summary>
        /// The response recorded for storage types that do not post.
        /// </summary>
        private JVReceiptResponseRoot DummyForBOJVReceiptResponseRoot()
        {
            return new JVReceiptResponseRoot()
            {
                status = "Sending from BO",
                transactions = new List<JVReceiptResponseRootTransactions>()
                {
                     new JVReceiptResponseRootTransactions()
                     {
                        transaction_flag = 100
                     }
                }
            };
        }


    }
}
