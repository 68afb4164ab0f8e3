/*
 * Describes a gift card payment to callers that use IEftTransactionHelper. The parameterless
 * constructor reports no results and no CardPay. The CardPay constructor reports results and hands
 * the given object back through OnCardPay. Installments is always 0 and ErrorMessage is always
 * empty.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class EftPaymentGiftCardHelper : IEftTransactionHelper
    {
        private readonly bool onResults;
        private readonly CardPay cardPay;

        internal EftPaymentGiftCardHelper()
        {
            onResults = false;
            cardPay = null;
        }

        internal EftPaymentGiftCardHelper(CardPay cardPay)
        {
            onResults = true;
            this.cardPay = cardPay;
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
            get { return "Gift kartica"; }
        }

        public CardPay OnCardPay
        {
            get { return cardPay; }
        }

        public string ErrorMessage
        {
            get { return string.Empty; }
        }
    }
}
