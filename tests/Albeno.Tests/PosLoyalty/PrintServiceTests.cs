using System;
using System.IO;
using System.Linq;
using Albeno.Pos;
using Albeno.Pos.Devices;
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
    /// <summary>Documents of a logged-on till (<see cref="Till"/>) handed to the print service (the Windows service on the
    /// setup's winservice address) where the sector prints documents through it (static item 4059 "1": direct print): the
    /// partner's cash invoice as Master.3 hands it over (PrintViaService with the PrintViaServiceConfiguration made at
    /// log-on), a document's header as Master.9 does (PrinterServer.TaskV3Header); and the partner's cash invoice as
    /// Master.3 prints it on the fiscal printer (VReceiptGeneratorNonFiscal, the partner's header from the back office).</summary>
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

        [Fact]
        public void PartnersCashInvoiceIsPrintedOnTheFiscalPrinter()
        {
            // The till's fiscal printer (Fp600) on the framed-protocol stand-in, linked as COM11 in the working directory;
            // the back office's database (the setup's central server, 127.0.0.1,1533) on a second SQL stand-in.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string live = Path.Combine(Path.GetTempPath(), "central-" + Guid.NewGuid().ToString("N") + ".json");
            var central = new StandIns.SqlServer.SqlServer(1533, Path.Combine(dir, "SqlServerData.json"), Path.Combine(dir, "SqlServerProcedures.map"), live);
            using (var printer = new StandIns.Devices.FiscalPrinter(Path.Combine(Directory.GetCurrentDirectory(), "COM11"), "DT000011"))
            try
            {
                var till = new Till(host => { });
                IFiscal fiscal = new Fp600(new PrinterErrorFlagNull());
                Assert.Null(fiscal.Start(new Serials.Port(11, 9600)));
                try
                {
                    till.Add(1001, 1);
                    Draft draft = till.Close();
                    // Master.3, a partner's cash invoice printed on the fiscal printer: partner 1's header from the back office.
                    new VReceiptGeneratorNonFiscal(fiscal, new PartnersCashAccount(till.Host, 1, "DEMO PARTNER DOO", "100000001")).Generate(draft, till.Host);
                    Assert.Contains("* GOTOVINSKI RA", printer.Printed[1]);
                    Assert.Equal(new[] { "DEMO PARTNER DOO", "pib:100000001", "mbr:20000001" }, printer.Printed.Skip(3).Take(3));
                    Assert.Contains("Kupac: __________________", printer.Printed);
                    Assert.Contains(printer.Printed, line => line.StartsWith("1x 65,00               65,00 "));
                    Assert.Contains("za fakturisanje:         65,00", printer.Printed);
                    Assert.Equal("Potpis: _________________", printer.Printed.Last());
                }
                finally
                {
                    fiscal.Stop();
                }
            }
            finally
            {
                System.Data.SqlClient.SqlConnection.ClearAllPools();
                central.Stop();
                File.Delete(live);
            }
        }
    }
}
