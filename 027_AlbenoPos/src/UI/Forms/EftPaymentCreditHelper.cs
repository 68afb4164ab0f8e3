/*
 * Describes an installment card payment to callers that use IEftTransactionHelper. The
 * parameterless constructor reports no results and zero installments. The int constructor reports
 * results and keeps the given count. OnCardPay is always null and ErrorMessage is always empty.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class EftPaymentCreditHelper : IEftTransactionHelper
    {
        private readonly bool onResults;
        private readonly int installments;

        internal EftPaymentCreditHelper()
        {
            onResults = false;
            installments = 0;
        }

        /// <summary>
        /// brojRata is stored as it is, with no range check, so zero or negative counts pass
        /// through.
        /// </summary>
        internal EftPaymentCreditHelper(int brojRata)
        {
            onResults = true;
            installments = brojRata;
        }

        public bool OnResults
        {
            get { { return onResults; } }
        }

        public int Installments
        {
            get { return installments; }
        }

        public string Header
        {
            get { return "Placanje karticom na rate"; }
        }

        public CardPay OnCardPay
        {
            get { return null; }
        }

        public string ErrorMessage
        {
            get { return string.Empty; }
        }
    }
}
