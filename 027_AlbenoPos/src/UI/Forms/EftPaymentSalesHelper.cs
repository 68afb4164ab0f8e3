/*
 * Describes a plain card sale to callers that use IEftTransactionHelper. It carries whether
 * results are available and an optional error message. Installments is always 0 and OnCardPay is
 * always null.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class EftPaymentSalesHelper : IEftTransactionHelper
    {
        private readonly bool onResults;
        /// <summary>
        /// Stays empty unless one of the two constructors that take a message sets it.
        /// </summary>
        private readonly string onErrorMessage = string.Empty;

        internal EftPaymentSalesHelper()
        {
            onResults = false;
        }

        internal EftPaymentSalesHelper(bool results)
        {
            onResults = results;
        }

        internal EftPaymentSalesHelper(bool results, string errorMessage)
        {
            onResults = results;
            onErrorMessage = errorMessage;
        }

        /// <summary>
        /// A helper built from a message alone always reports no results.
        /// </summary>
        internal EftPaymentSalesHelper(string errorMessage)
            : this(false, errorMessage)
        {
        }

        public bool OnResults
        {
            get { {return onResults;} }
        }

        public int Installments
        {
            get { return 0; }
        }

        public string Header
        {
            get { return "Placanje karticom"; }
        }

        public CardPay OnCardPay
        {
            get { return null; }
        }

        public string ErrorMessage
        {
            get { return onErrorMessage; }
        }
    }
}
