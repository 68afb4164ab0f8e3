/*
 * Settings holder whose defaults select no storage: StorageType None, an empty URL, token,
 * connection string and folder, and a timeout of 1000 milliseconds. With these defaults
 * PdfSaveFactory returns SaveFileNone.
 */
using VR_API.ENUM;

namespace VR_API.CLASS_OBJECT
{
    public class VReceiptConfiguration : IVReceiptConfiguration
    {
        public VReceiptConfiguration()
        {
            TimeOutMillisec = 1000;
            PrimaryURL = string.Empty;
            SecondaryURL = string.Empty;
            Token = string.Empty;
            StorageType = VReceiptStorageType.None;
            ConnectionString = string.Empty;
            PathHDD = string.Empty;
        }

        public int TimeOutMillisec { get; set; }

        public string PrimaryURL { get; set; }

        public string SecondaryURL { get; set; }

        public string Token { get; set; }

        public VReceiptStorageType StorageType { get; set; }

        public string ConnectionString { get; set; }
        /// <summary>
        /// The folder SaveFilePdf writes into; a trailing backslash is added when it is missing.
        /// </summary>
        public string PathHDD { get; set; }
    }
}
