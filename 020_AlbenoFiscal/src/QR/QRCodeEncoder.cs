using System.Drawing;
using QRCoder;

namespace Albeno.QR.Codec
{
    /// <summary>
    /// QR code bitmap for a text (the verification URL of a fiscalized invoice), drawn by the
    /// QRCoder package.
    /// </summary>
    public class QRCodeEncoder
    {
        public Bitmap Encode(string content)
        {
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.M))
            using (QRCode code = new QRCode(data))
            {
                return code.GetGraphic(4);
            }
        }
    }
}
