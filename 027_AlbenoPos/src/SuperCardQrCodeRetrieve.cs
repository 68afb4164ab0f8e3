/*
 * Card data source that returns the QR data given at construction, unchanged and possibly null.
 */
using IxdaTia;

namespace Albeno.Pos
{
    internal class SuperCardQrCodeRetrieve : ILoyaltyCardDataRetrieve
    {
        private TelmeTec.QRData qrData;

        internal SuperCardQrCodeRetrieve(TelmeTec.QRData qrData)
        {
            this.qrData = qrData;
        }

        public TelmeTec.QRData QrDataSuperCardManage()
        {
            return this.qrData;
        }
    }
}
