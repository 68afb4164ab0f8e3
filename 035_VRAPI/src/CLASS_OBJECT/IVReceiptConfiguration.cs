/*
 * Settings contract for sending receipts: a time-out, primary and secondary URLs, a token, and a
 * storage type, plus a connection string and a disk path.
 */
using VR_API.ENUM;

namespace VR_API.CLASS_OBJECT
{
    public interface IVReceiptConfiguration
    {
        int TimeOutMillisec { get; set; }
        /// <summary>
        /// Primary Website: Ex: "http://localhost:53039/PS2Sync/RecieveReceipt"
        /// </summary>
        string PrimaryURL { get; set; }
        /// <summary>
        /// Secondary Website: Ex: "http://192.168.1.12:9090/PS2Sync/RecieveReceipt"
        /// </summary>
        string SecondaryURL { get; set; }
        string Token { get; set; }
        /// <summary>
        /// Takes a VReceiptStorageType value, where SaveToLocalDB and SaveToDB share values with
        /// LocalWebRequest and BackOfficeWebRequest.
        /// </summary>
        VReceiptStorageType StorageType { get; set; }        
        string ConnectionString { get; set; }
        string PathHDD { get; set; }
    }
}
