/*
 * Builds an IScanQRCode from reader items. A null or empty collection gives null; otherwise the
 * basket id and card number entries are read.
 */
using Albeno.Pos.UI.Forms;
using System.Security.Cryptography;
using System.Text;

namespace Albeno.Pos.LoyaltyWeb {
    class ScanQrRCodeParser {
        static internal IScanQRCode Create(InputReaderItemsCollection inputReaderItems) {
            if (inputReaderItems == null || inputReaderItems.Count == 0) {
                return null;
            }

            return new ScanQRCode(inputReaderItems.GetLong(InputReaderType.BasketID), inputReaderItems.GetString(InputReaderType.CardNumber));
        }
    }
}
