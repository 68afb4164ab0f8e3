/*
 * Declares the contracts for producing a VReceipt. A settings contract holds primary and secondary
 * URLs, a millisecond timeout, a token, a storage type with a connection string and disk path, and
 * an offline flag. A generator takes a draft and host, and an executor is configured, initialised
 * and asked for a PDF as Base64.
 */
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using Albeno.Pos;
using static Albeno.Pos.Search;
using Albeno.Pos.Discounts;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Commons;
using log4net;
using Albeno.Pos.ProfitApp;



namespace Albeno.Pos.LoyaltyWeb
{
#region VReceipt

    public interface IVReceiptConfiguration
    {
        int TimeOutMillisec { get; set; }
        string PrimaryURL { get; set; }
        string SecondaryURL { get; set; }
        string Token { get; set; }
        VR_API.ENUM.VReceiptStorageType StorageType { get; set; }
        string ConnectionString { get; set; }
        string PathHDD { get; set; }
        bool GenerateOffLine { get; set; }
    }

    internal interface IVReceiptGenerator
    {
        void Generate(Draft draft, Albeno.Pos.Hosts.Host host);
    }

    internal interface IVReceiptExecutor
    {
        /// <summary>
        /// Receives the card number together with the settings and a VReceiptHelper.
        /// </summary>
        void Configuration(string cardNumber, IVReceiptConfiguration configuration, VReceiptHelper vReceiptHelper);
        void Init(VR_API.CLASS_OBJECT.PDFVReceipt vReceipt, Draft draft, Albeno.Pos.Hosts.Host host);
        VR_API.CLASS_OBJECT.MemoryStreamError OnGeneratePdf2Base64();
    }
    #endregion
}
