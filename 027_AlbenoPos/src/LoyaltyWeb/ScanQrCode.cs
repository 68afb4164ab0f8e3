/*
 * Holds a basket id and card text read from a scanned code, fixed once constructed.
 */
namespace Albeno.Pos.LoyaltyWeb {

    internal class ScanQRCode : IScanQRCode {
        long basketID;
        string cardCRD;

        internal ScanQRCode(long basketID, string cardCRD) {
            this.basketID = basketID;
            this.cardCRD = cardCRD;
        }

        public long BasketID {
            get { return basketID; }
        }

        public string CardCRD {
            get { return cardCRD; }
        }
    }
}
