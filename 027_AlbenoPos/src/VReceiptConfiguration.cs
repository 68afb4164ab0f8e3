/*
 * Holds virtual-receipt settings: URLs, token, timeout, storage target, connection string, file
 * path and offline flag. A freshly built instance has a 1000 ms timeout, empty strings, None
 * storage, offline generation off and a null PathHDD. VReceiptConfigurationFactory returns exactly
 * such an instance whenever generation should stay off.
 */
using VR_API;
using VR_API.ENUM;

using Albeno.Pos.LoyaltyWeb;
namespace Albeno.Pos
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
            GenerateOffLine = false;
        }


        public int TimeOutMillisec { get; set; }

        public string PrimaryURL { get; set; }

        public string SecondaryURL { get; set; }

        public string Token { get; set; }

        public VReceiptStorageType StorageType { get; set; }

        public string ConnectionString { get; set; }

        public string PathHDD { get; set; }

        public bool GenerateOffLine { get; set; }
    }//VReceiptConfiguration
}//Albeno.Pos
