/*
 * Builds the virtual-receipt configuration from the point's static items and the sector's storage
 * setting. Whenever the combination is unusable, it returns a default VReceiptConfiguration with
 * None storage. VReceiptGeneratorFactory's DoGenerate treats that result as "do not generate".
 */
using Albeno.Pos.UI.Forms;
using System.Text;
using VR_API.ENUM;

using Albeno.Pos.LoyaltyWeb;
namespace Albeno.Pos
{
    internal class VReceiptConfigurationFactory
    {
        /// <summary>
        /// Kreira konfiguraciju na osnovu staticitem-a host.User.Point.StaticItems.GetString(StaticItemType...)
        /// </summary>
        /// <param name="host"></param>
        /// <param name="posConfiguration">posConfiguration.LocalDatabaseConnectionString se koristi u slučaju
        /// kada je placanje supercardom u pitanju i tada se koristi za upisivanje u local tabelu [SRB_VRProperties].
        /// Ova tabela sadrzi pathDestination, string posle guida receipta i prosekom dužina pdf datoteke receipta
        /// </param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static IVReceiptConfiguration Create(Albeno.Pos.Hosts.Host host, Albeno.Pos.Configuration.IPosConfiguration posConfiguration, System.Windows.Forms.IWin32Window owner)
        {
            string primaryURL = host.User.Point.StaticItems.GetString(Hosts.StaticItemType.VirtualReceiptURL);
            string secondaryURL = string.Empty;
            string token = host.User.Point.StaticItems.GetString(Hosts.StaticItemType.VirtualReceiptToken);
            string pathHDD = host.User.Point.StaticItems.GetString(Hosts.StaticItemType.VirtualReceiptHDDpath);
            bool generateOffLine = host.User.Point.StaticItems.GetBoolean(Hosts.StaticItemType.VirtualReceiptGenerateOffLine);

            VReceiptConfiguration Configuration = new VReceiptConfiguration();
            Configuration.PrimaryURL = primaryURL;
            Configuration.SecondaryURL = secondaryURL;
            Configuration.Token = token;
            // The static item is read as seconds and multiplied by 1000, so 5 becomes 5000 ms.
            Configuration.TimeOutMillisec = host.User.Point.StaticItems.GetInteger(Hosts.StaticItemType.VirtualReceiptTimeout) * 1000;
            // The storage type comes from the sector's Ptr cast to int;
            // VReceiptStorageTypeConfigurationFactory returns None for any value of 0 or less.
            Configuration.StorageType = new VReceiptStorageTypeConfigurationFactory().Create((int)host.User.Point.Sector.Ptr);
            Configuration.PathHDD = pathHDD;
            Configuration.GenerateOffLine = generateOffLine;


            // A None storage type discards everything read above and returns a fresh default
            // configuration.
            if (Configuration.StorageType == VReceiptStorageType.None)
            {
                return new VReceiptConfiguration();
            }



            // SaveAsFile needs a PDF path; without one the operator is shown an alert and
            // generation is switched off via the default configuration.
            if (Configuration.StorageType == VReceiptStorageType.SaveAsFile && string.IsNullOrEmpty(pathHDD))
            {
                MessageAlert.Show(owner, "Configuration mismatch:\n\nVReceiptStorageType.SaveAsFile vs PathHDD (PDF file)");
                return new VReceiptConfiguration();
            }

            // Database storage is kept only for sectors whose loyalty card type is SuperCard;
            // other sectors get the default, disabled configuration.
            if (Configuration.StorageType == VReceiptStorageType.SaveToLocalDB || Configuration.StorageType == VReceiptStorageType.SaveToDB)
            {
                if (host.User.Point.Sector.LoyaltyCard != Hosts.LoyaltyCardType.SuperCard)
                {
                    return new VReceiptConfiguration();
                }
            }

            // The local connection string is attached only on paths that survive the checks above.
            Configuration.ConnectionString = posConfiguration.LocalDatabaseConnectionString;
            return Configuration;
        }//Create
    }//class VReceiptConfigurationFactory
}//namespace Albeno.Pos
