using System;
using System.Diagnostics;
using System.IO;
using Albeno.Pos;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Tests.PosData;
using Albeno.Tests.Support;
using VR_API.CLASS_OBJECT;
using VR_API.ENUM;
using VR_API.PDF;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>The e-receipt of a sale on a logged-on till, made and sent as VReceiptGenerator does, to the e-receipt stand-in.</summary>
    [Collection("PosData")]
    public class EReceiptTests
    {
        private readonly PosDatabase database;

        public EReceiptTests(PosDatabase database)
        {
            this.database = database;
        }

        [Fact]
        public void SaleIsMadeIntoAPdfAndAcceptedByTheService()
        {
            int port = Ports.Free();
            using (var service = new StandIns.Services.EReceipt(port, null))
            {
                Host host = ProfitAppTests.Till(database, Ports.Free());
                Draft draft = ProfitAppTests.Sale(300m, 200m);

                PDFVReceipt receipt = new GenerateReceiptStringCollection().SetStringCollection(draft, host);
                receipt.AdditionalInfo = new PDFVReceiptAdditionalInfo { SectorId = host.User.Point.Sector.Id.ToString(), SectorName = host.User.Point.Sector.Name, ReceiptTotal = draft.Items.Total, LoyaltyPoint = "0", GUIDReceipt = draft.GuidHeaderReceipt };
                var configuration = new VR_API.CLASS_OBJECT.VReceiptConfiguration { StorageType = VReceiptStorageType.LocalWebRequest, PrimaryURL = "http://127.0.0.1:" + port + "/PS2Sync/RecieveReceipt", TimeOutMillisec = 5000, ConnectionString = host.ConnectionString, PathHDD = Path.GetTempPath() };
                VReceiptError sent = new PDF_V3(receipt, Albeno.Pos.Formats.Digits.LocalFull, configuration).GenerateTestPdf();

                Assert.True(sent.Ok_Web, sent.Message);
                Assert.Equal(VReceiptResponseTransactionFlag.Accepted, sent.VReceiptResponseTransaction);
                string pdf = Path.Combine(Path.GetTempPath(), draft.GuidHeaderReceipt + ".pdf");
                File.WriteAllBytes(pdf, service.Documents[draft.GuidHeaderReceipt.ToString()]);
                using (Process text = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    string content = text.StandardOutput.ReadToEnd();
                    Assert.Contains("ARTIKAL 1", content);
                    Assert.Contains("500,00", content);
                }
                File.Delete(pdf);
            }
        }
    }
}
