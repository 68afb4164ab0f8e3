/*
 * Immutable result of processing one file, built by OpenFiles and passed to event subscribers. It
 * carries the user message, the title, whether to show it as an error, and the invoice response
 * taken from the fiscalization result.
 */
using ESIR_API.Hosts;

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
            get { return info; }
        }

        public string Title
        {
            get { return title; }
        }

        public bool IsError
        {
            get { return isError; }
        }

        public IInvoiceResponse InvoiceResponse
        {
            get { return invoiceResponse; }
        }
    }
}
