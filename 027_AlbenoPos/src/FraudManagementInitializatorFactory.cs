/*
 * Chooses and runs the fraud-management start-up for a till. The factory returns a working
 * initializer only when the SCO configuration flag is off and the point's EnableSelfScan setting
 * is SelfScan or Mixed. Otherwise it returns a do-nothing initializer, so callers can call
 * InitializePath without checking first. The working initializer sets the helper's paths from the
 * host's connection data, then runs the configurator and closes the shopping response it produces.
 */
namespace Albeno.Pos
{
    using Albeno.Pos.Hosts;
    using FraudManagementHelperUtil;
    using LoyaltyWeb;
    using System.Data.SqlClient;

    class FraudManagementInitializatorFactory
    {
        internal static IFraudManagementInitializator Create(Host host, bool test)
        {
            // The SCO flag wins over the self-scan setting: while it is on, nothing is
            // initialized, whatever EnableSelfScan holds.
            if (SCO.Configuration.JE_SCO)
            {
                return new FraudManagementInitializatorNone();
            }

            if (host.User.Point.StaticItems.GetInteger(StaticItemType.EnableSelfScan) == (int)FraudSelfScanType.SelfScan || 
                    (host.User.Point.StaticItems.GetInteger(StaticItemType.EnableSelfScan) == (int)FraudSelfScanType.Mixed))
            {
                return new FraudManagementInitializator(host, test);
            }

            return new FraudManagementInitializatorNone();
        }
    }

    class FraudManagementInitializator : IFraudManagementInitializator
    {
        private Host host;
        private bool test;
        
        internal FraudManagementInitializator(Host host, bool test)
        {
            this.host = host;
            this.test = test;
        }
        public void InitializePath()
        {
            // The host's connection string is the base. When a server is attached, only its data
            // source is replaced by the server's Ptr, and all other keys are kept.
            SqlConnectionStringBuilder sqlConn = new SqlConnectionStringBuilder(host.ConnectionString);

            if (this.host.Server != null)
                sqlConn["data source"] = this.host.Server.Ptr;

            // Paths are set from the unit's Ptr, cast to int, and its Lang, before the
            // configurator call below receives the same host.
            FraudManagementHelper.InitializePaths(this.test, sqlConn.ConnectionString,(int)this.host.User.Point.Sector.Unit.Ptr, this.host.User.Point.Sector.Unit.Lang);

            var response = new MScanShoppingResponse(FraudConfigurator.OnInitFraudManagement(host));
            response.CloseShoppingResponse(new ScanQRCode(-1L, string.Empty));

        }
                
    }

    class FraudManagementInitializatorNone : IFraudManagementInitializator
    {
        public void InitializePath()
        {
        }
    }
}
