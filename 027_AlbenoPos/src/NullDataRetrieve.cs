/*
 * Card data source that has no QR data and always returns null.
 */
using IxdaTia;

namespace Albeno.Pos
{
    internal class NullDataRetrieve : ILoyaltyCardDataRetrieve
    {
        public TelmeTec.QRData QrDataSuperCardManage()
        {
            return null;
        }
    }
}
