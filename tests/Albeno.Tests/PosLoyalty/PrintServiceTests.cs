using System.Linq;
using System.Threading;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Tests.PosData;
using Albeno.Tests.Support;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>Documents handed to the print service (the Windows service on the setup's winservice address) by a
    /// logged-on till (<see cref="Till"/>) whose sector prints documents through it (static item 4059 "1": direct print):
    /// the partner's cash invoice as Master.3 hands it over (PrintViaService with the PrintViaServiceConfiguration made at
    /// log-on), a document's header as Master.9 does (PrinterServer.TaskV3Header).</summary>
    [Collection("PosData")]
    public class PrintServiceTests
    {
        public PrintServiceTests(PosDatabase database)
        {
        }

        [Fact]
        public void DocumentAndReceiptHeaderAreHandedToThePrintService()
        {
            int port = Ports.Free();
            var till = new Till(host => Till.Set(host, StaticItemType.EnableDocumentPrintingViaWindowsService, StaticItemDataType.String, "1"));
            // The setup's server (company 1) and winservice sections: the print service's address.
            var setup = new PosConfigurationManagerFactory().Create();
            till.Configuration.Server = setup.CreateServer();
            till.Configuration.Server.CompanyCode = 1;
            till.Configuration.Winservice = setup.CreateWinService();
            till.Configuration.Winservice.Iphost = "127.0.0.1";
            till.Configuration.Winservice.Port = port;
            IPrintViaServiceConfiguration configuration = new PrintViaServiceConfiguration(till.Configuration, till.Host);
            Assert.True(configuration.Ok());
            Assert.Equal(PrintViaServiceType.DirectPrint, configuration.GetPrintViaServiceType);
            // The partner's cash invoice: the bill's key, the organisational unit, the partner, the till.
            long[] invoice = { 5000000001L, till.Host.GetFkOrgUnit(till.Configuration.Server.CompanyCode, till.Configuration.PosNumber), 1, till.Host.PosNumber };
            using (var service = new PrintService(port))
            {
                Assert.True(new PrintViaService().TaskPrinter(invoice, configuration));
                Assert.True(PrinterServer.TaskV3Header(till.Configuration.Winservice.Iphost, 5000000002L, till.Host.User.Ptr, till.Configuration.Winservice.Port));
                SpinWait.SpinUntil(() => service.Jobs.Count == 2, 2000);
                Assert.Equal(new[] { "Printer [5000000001," + invoice[1] + ",1,1] user " + till.Host.User.Ptr, "V3Header [5000000002] user " + till.Host.User.Ptr }, service.Jobs.Select(j => j.ToString()));
            }
            // No service: the job is reported as not printed (the till shows its message 583).
            Assert.False(new PrintViaService().TaskPrinter(invoice, configuration));
        }
    }
}
