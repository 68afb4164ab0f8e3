/*
 * Shared result for fiscal operations: error text and code, HTTP status, and a Value string; the
 * constructor starts the status at OK.
 */
using System.Net;

namespace Albeno.Fiscal
{
    public class OperationResultBase
    {
        private bool isok = false;
        public bool IsOK
        {
            // Recomputed on each read: true only if both error strings are null or empty and the
            // status is OK.
            get { return (string.IsNullOrEmpty(ErrorMessage) && string.IsNullOrEmpty(ErrorCode) && httpStatusCode == HttpStatusCode.OK); }
            private set { isok = value; }
        }

        public string ErrorMessage { get; set; }
        public string ErrorCode { get; set; }

        public string Value { get; set; } 

        public HttpStatusCode httpStatusCode { get; set; }
        public OperationResultBase()
        {
            this.httpStatusCode = HttpStatusCode.OK;
        }
    }
}
