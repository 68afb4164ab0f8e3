/*
 * Supplies IEftTransactionHelper settings for two card flows, gift card and instalment credit. The
 * parameterless constructors set OnResults to false and carry no data. The other constructors set
 * it to true and store a CardPay or an instalment count. Headers are fixed texts and ErrorMessage
 * is always empty.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class EftPaymentGiftCardHelper : IEftTransactionHelper
    {
        private readonly bool onResults;
        private readonly CardPay cardPay;

        internal EftPaymentGiftCardHelper()
        {
            this.onResults = false;
            this.cardPay = null;
        }

        /// <summary>
        /// Only this constructor gives OnCardPay a value. The CardPay is stored as given, including
        /// null.
        /// </summary>
        internal EftPaymentGiftCardHelper(CardPay cardPay)
        { 
            this.onResults = true;
            this.cardPay = cardPay;
        }

        public bool OnResults
        {
            get { return this.onResults; }
        }

        public int Installments
        {
            // Gift card payments always report zero instalments.
            get { return 0; }
        }

        public string Header
        {
            get { return "Gift kartica"; }
        }

        public CardPay OnCardPay
        {
            get { return this.cardPay; }
        }

        public string ErrorMessage
        {
            get { return string.Empty; }
        }
    }

    internal class EftPaymentCreditHelper : IEftTransactionHelper
    {
        private readonly bool onResults;
        private readonly int installments;

        internal EftPaymentCreditHelper()
        {
            this.onResults = false;
            this.installments = 0;
        }

        /// <summary>
        /// brojRata is stored unchecked and returned by Installments.
        /// </summary>
        internal EftPaymentCreditHelper(int brojRata)
        {
            this.onResults = true;
            this.installments = brojRata;
        }

        public bool OnResults
        {
            get { return this.onResults; }
        }

        public int Installments
        {
            get { return this.installments; }
        }

        public string Header
        {
            get { return "Placanje karticom na rate"; }
        }

        public CardPay OnCardPay
        {
            // The instalment flow never supplies a CardPay.
            get { return null; }
        }

        public string ErrorMessage
        {
            get { return string.Empty; }
        }
    }
}
