/*
 * Result of processing one file, which FileWatcher hands to its event subscribers: display text, a
 * title, an error flag and the invoice response. The response is null when fiscalization produced
 * none.
 */
namespace ESIR_API
{
    public class NotificatorHelper : INotificatorHelper
    {
        private string info;
        private string title;
        private bool isError;
        private IInvoiceResponse invoiceResponse;

        public NotificatorHelper(string info, string title, bool isError, IInvoiceResponse invoiceResponse)
        {
            this.info = info;
            this.title = title;
            this.isError = isError;
            this.invoiceResponse = invoiceResponse;
        }

        public string Info
        {
            get { return this.info; }
        }

        public string Title
        {
            get { return this.title; }
        }

        /// <summary>
        /// Also true in the fiscalized-but-print-warning case, so true does not always mean the
        /// invoice went unfiscalized.
        /// </summary>
        public bool IsError
        {
            get { return this.isError; }
        }

        public IInvoiceResponse InvoiceResponse
        {
            get { return this.invoiceResponse; }
        }
    }
}
