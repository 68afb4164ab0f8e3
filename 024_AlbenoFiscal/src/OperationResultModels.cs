/*
 * Result objects returned by fiscal operations. The base class holds error text, an HTTP status
 * and a value, and works out success from them. Each subclass adds the outputs of one operation.
 */
using System.Drawing;

namespace Albeno.Fiscal
{
    public class OperationResultBase
    {
        public OperationResultBase()
        {
            // A new result starts with status OK, so it counts as successful until an error or
            // another status is set.
            this.httpStatusCode = System.Net.HttpStatusCode.OK;
        }

        private bool isok;
        public bool IsOK
        {
            // Recomputed on every read; an empty string counts the same as null, and any status
            // other than OK fails.
            get { return string.IsNullOrEmpty(ErrorMessage) && string.IsNullOrEmpty(ErrorCode) && (httpStatusCode == System.Net.HttpStatusCode.OK); }
            private set { isok = value; }
        }
        public string ErrorMessage { get; set; }
        public string ErrorCode { get; set; }
        public string Value { get; set; }
        public System.Net.HttpStatusCode httpStatusCode { get; set; }
    }

    public class OperationResultRegisterENU : OperationResultBase
    {
        public OperationResultRegisterENU() { }

        public string TCRCode { get; set; }
        public string FailedData { get; set; }
        public string ExportData { get; set; }
    }

    public class OperationResultRegisterDeposit : OperationResultBase
    {
        public OperationResultRegisterDeposit() { }

        public string FCDC { get; set; }
        public string FailedData { get; set; }
        public string ExportData { get; set; }
    }

    public class OperationResultRegisterInvoice : OperationResultBase
    {
        public OperationResultRegisterInvoice() { }

        public Bitmap QR { get; set; }
        public string Url { get; set; }
        public string IKOF { get; set; }
        public string JIKR { get; set; }

        public string FailedData { get; set; }
        public string ExportData { get; set; }
    }
}
