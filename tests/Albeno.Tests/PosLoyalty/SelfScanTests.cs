using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosTill;
using StandIns.Services;
using SuperCard = StandIns.Services.SuperCard;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>
    /// A self-scanned ("Sken za tren") basket taken over in the till's main window of a SuperCard sector
    /// (<see cref="SuperCardOfferTests.SuperCardTill"/>, Master as the dialogs' owner), as Master.MScan_Clicked does it, on the fraud/shopping service stand-in
    /// (at the address of static item 6150 in the SQL stand-in's seed, 127.0.0.1:8096) and the SuperCard stand-in: the
    /// fraud client made ready at log-on by the SuperCard validator, the phone's QR code read by the reader dialog
    /// (TextBoxInputReader, through smartShop/processQRData), the basket closed and loaded (FraudManagementProxy), checked
    /// at the fraud service, the basket's card identified; the cashier's rescan compared; at the bill's close the basket
    /// finished (Master.OnSetTransaction).
    /// </summary>
    [Collection("PosTill")]
    public class SelfScanTests
    {
        private const int FraudPort = 8096;
        readonly TillFixture fixture;

        public SelfScanTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The steps on a till of a SuperCard sector with self-scan (static items 4405, 7590, 7591, 7140).</summary>
        private void SelfScanTill(string password, Func<Window, int, object> steps) => SuperCardOfferTests.SuperCardTill(fixture, steps, false,
            (StaticItemType.EnableSelfScan, StaticItemDataType.Integer, "1"),
            (StaticItemType.VirtualBasketUserName, StaticItemDataType.String, "mpc"),
            (StaticItemType.VirtualBasketPassword, StaticItemDataType.String, password),
            (StaticItemType.IdPartnerViaMpc, StaticItemDataType.Integer, "7140"));

        /// <summary>The QR code the customer's phone shows for a basket (the fraud service's: Base64 of "basketId;YYMM").</summary>
        private static string PhoneQr(long basket) => Convert.ToBase64String(Encoding.UTF8.GetBytes(basket + ";" + DateTime.Today.AddYears(1).ToString("yyMM")));

        /// <summary>The reader dialog's hidden box gets the scanner's text and its Enter.</summary>
        private static void Scan(Form reader, string text)
        {
            var box = (TextBox)reader.Controls.Find("textBox1", false).Single();
            box.Text = text;
            reader.GetType().GetMethod("textBox1_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(reader, new object[] { box, new KeyEventArgs(Keys.Enter) });
        }

        /// <summary>MScan_Clicked's first press: the configuration, the phone's QR code, the basket closed and loaded.</summary>
        private static FraudManagementProxy TakeOver(Window till, long basket, out IScanQRCode scan)
        {
            IFraudMConfiguration configuration = FraudConfigurator.OnInitFraudManagement(till.Host);
            Assert.Null(FraudConfigurator.CheckFraudMConfiguration(configuration));
            till.Answer("TextBoxInputReader", form => Scan(form, PhoneQr(basket) + "#"));
            till.Answer("Permit", "buttonOk_Clicked");
            using (var reader = new TextBoxInputReader(InputReaderLayoutType.MScan, till.Host))
            {
                reader.ShowDialog(till.Master);
                scan = ScanQrRCodeParser.Create(reader.InputReaderItems);
            }
            Assert.NotNull(scan);
            var proxy = new FraudManagementProxy(configuration, scan, new LogOnPosNone());
            return proxy;
        }

        [Fact]
        public void BasketIsTakenOverCheckedByARescanAndFinishedAtTheBillsClose()
        {
            SelfScanTill("mpc-pass", (till, port) =>
            {
                using (var fraud = new FraudService(FraudPort, "mpc", "mpc-pass") { RescanPercent = 50 })
                using (var superCard = new SuperCard(port, "till", "secret", "9000003"))
                {
                    fraud.Put(77, "9000003",
                        new FraudService.Item() { barcode = "8600000000017", internalCode = "1001", name = "Hleb beli 500g", quantity = 3, price = 6500 },
                        new FraudService.Item() { barcode = "8600000000024", internalCode = "1002", name = "Mleko 1l", quantity = 1, price = 13999 });
                    ILoyaltyCardValidator validator = SuperCardOfferTests.Validator(till);

                    var proxy = TakeOver(till, 77, out IScanQRCode scan);
                    Assert.Equal(new object[] { 77L, "9000003" }, new object[] { scan.BasketID, scan.CardCRD });
                    Assert.Null(proxy.CloseShopping());
                    // The basket's preview: the cashier confirms the partial check.
                    till.Answer("ScannedItemsPreview", "buttonOk_Clicked");
                    Assert.Equal(FraudRescanType.PartialRescan, proxy.FraudManagement(till.Master));
                    Assert.Equal(2, proxy.RescanCount);
                    Assert.Equal(string.Empty, validator.IdentifyReceiptRecover(new LoyaltyRegisterPromptBasic(scan.CardCRD)));
                    Assert.Equal("9000003", validator.CardNumber);

                    // The second press: the cashier's rescan (the three loaves) agrees with the basket, which is then
                    // loaded (pieces once per unit).
                    till.Type("3*1001\n");
                    var check = proxy.FraudManagementScan(till.Receipts.Receipt.Items, false);
                    Assert.Null(check.Error);
                    Assert.False(check.RescanFault);
                    Assert.Equal(new[] { "8600000000017", "8600000000017", "8600000000017", "8600000000024" }, proxy.GetBarCodeList);

                    // The bill is closed.
                    Assert.Null(proxy.FraudManagementScan(till.Receipts.Receipt.Items, true).Error);
                    Assert.Null(proxy.FinishShopping());
                    Assert.True(fraud.Baskets[77].finished && fraud.Baskets[77].fraudFinished);
                    TillFixture.Quiet(till.Unexpected());
                    return null;
                }
            });
        }

        [Fact]
        public void ARescanShortOfTheBasketIsAFault()
        {
            SelfScanTill("mpc-pass", (till, port) =>
            {
                using (var fraud = new FraudService(FraudPort, "mpc", "mpc-pass") { RescanPercent = 50 })
                using (var superCard = new SuperCard(port, "till", "secret", "9000003"))
                {
                    fraud.Put(78, "9000003", new FraudService.Item() { barcode = "8600000000017", internalCode = "1001", name = "Hleb beli 500g", quantity = 3, price = 6500 });
                    var proxy = TakeOver(till, 78, out IScanQRCode scan);
                    Assert.Null(proxy.CloseShopping());
                    // The basket's preview: the cashier confirms the partial check.
                    till.Answer("ScannedItemsPreview", "buttonOk_Clicked");
                    Assert.Equal(FraudRescanType.PartialRescan, proxy.FraudManagement(till.Master));

                    // Two loaves of three found.
                    till.Type("2*1001\n");
                    var check = proxy.FraudManagementScan(till.Receipts.Receipt.Items, false);
                    Assert.True(check.RescanFault);
                    Assert.Equal(1m, check.Differences.Single().Quantity);
                    return null;
                }
            });
        }

        [Fact]
        public void RefusedCredentialsAndAFractionalPieceStopTheTakeover()
        {
            SelfScanTill("wrong", (till, port) =>
            {
                using (var fraud = new FraudService(FraudPort, "mpc", "mpc-pass") { RescanPercent = 50 })
                using (var superCard = new SuperCard(port, "till", "secret", "9000003"))
                {
                    fraud.Put(79, "9000003", new FraudService.Item() { barcode = "8600000000017", internalCode = "1001", name = "Hleb beli 500g", quantity = 1, price = 6500 });
                    fraud.Put(80, "9000003", new FraudService.Item() { barcode = "8600000000024", internalCode = "1002", name = "Mleko 1l", quantity = 2.5m, price = 13999 });
                    // The fraud service refuses the till's credentials; the cashier gives up the retry.
                    var proxy = TakeOver(till, 79, out IScanQRCode scan);
                    Assert.Null(proxy.CloseShopping());
                    till.Answer("Permit", "buttonCancel_Clicked");
                    Assert.Equal(FraudRescanType.None, proxy.FraudManagement(till.Master));

                    // A piece in a fractional quantity: the basket cannot be loaded.
                    proxy = TakeOver(till, 80, out scan);
                    Assert.StartsWith("Stavke od strane Sken za tren servisa nisu dostupne", proxy.CloseShopping().Message);
                    TillFixture.Quiet(till.Unexpected());
                    return null;
                }
            });
        }
    }
}
