using System;
using Point = System.Drawing.Point;
using System.Linq;
using Albeno.Pos;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosData;
using Albeno.Tests.PosTill;
using Xunit;
using Deposit = Albeno.Pos.Devices.Deposit;
using Form = System.Windows.Forms.Form;
using IWin32Window = System.Windows.Forms.IWin32Window;
using Keys = System.Windows.Forms.Keys;
using GeneratePaymentsUserInterface = Albeno.Pos.SCO.GeneratePaymentsUserInterface;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>ProfitApp in the till's main window (<see cref="TillFixture"/>) as the seed configures it (static items 7911 and
    /// 8023, the sector's encrypted credentials, payments 651 and 699), on the ProfitApp stand-in on 8097: cash-back collected
    /// and paid from, each through the Loyalty button, its choice and the payment dialog.</summary>
    [Collection("PosTill")]
    public class ProfitAppTests
    {
        readonly TillFixture fixture;

        public ProfitAppTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>A host logged on at the PosData stand-in whose sector has the ProfitApp service (for the dialog and TMSRB
        /// tests of that collection).</summary>
        internal static Host Till(PosDatabase database, int port)
        {
            Host host = database.NewHost();
            // At start the till reads its company's data; then the clerk logs on.
            Assert.Null(host.GetCompanyData(1, new CompanyData()));
            Assert.Null(host.Logon("1111", 0));
            return Service(host, port);
        }

        /// <summary>The logged-on clerk's sector has the ProfitApp service on this port (in place of the seed's 8097), with the
        /// credentials the seed's sector configuration decrypts to.</summary>
        internal static Host Service(Host host, int port)
        {
            HostConfiguration configuration = host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.ProfitApp);
            configuration.PrimaryUrl = "http://127.0.0.1:" + port;
            configuration.UserName = "till";
            configuration.PassWord = "secret";
            configuration.TimeOutMillisec = 5000;
            configuration.Validated = true;
            // This service is new: no token kept from another one.
            var token = new TokenWebDbProfitApp(host);
            token.ResetStringToken();
            token.ResetDateTimeTokenValid();
            return host;
        }

        internal static Draft Sale(params decimal[] prices)
        {
            var draft = new Draft();
            int n = 0;
            foreach (decimal price in prices)
            {
                n++;
                var item = new DraftItem(n, new TradeItem(n, "ARTIKAL " + n, price, price, 1, "ARTIKAL " + n, 0, "", n.ToString(), "kom", "860000000000" + n), 1, price, 0, n, 1, 0, DateTime.Now, 1, DateTime.MinValue);
                item.DraftItemFlags = new DraftItemFrofitAppFlags(false, "A");
                draft.Items.Add(item);
            }
            // As Basket sets it when it makes the draft.
            draft.Items.Total = prices.Sum();
            return draft;
        }

        /// <summary>The payment dialog as Master's buttonPaids_Clicked opens it (Paids on the till's fp000 printer), with the ProfitApp request type the cashier chose.</summary>
        internal static IPaids Payments(Host host, IFiscal fiscal, Draft draft, IWin32Window owner, ProfitAppRequestType request)
        {
            return new PaidsFactory().OnPaids(owner, host, null, fiscal, draft, new Deposit(), fiscal.PaidBorder, fiscal.PaidHeader, false,
                GeneratePaymentsUserInterface.GetGeneratePaymentsUserInterface(draft, host.User.Point.StaticItems.GetInteger(StaticItemType.PaymentAdditionalUI)),
                new SetBacksReturnedGoods(), new PaymentImplemeterFactory().Create(host.User.Point.Sector.PaymentTaxFree, draft, null), request, EventArgs.Empty, new Point(0, 0));
        }

        /// <summary>The cashier pays the rest in cash: the amount typed, Enter, and OK (F6) when the dialog stays open.</summary>
        internal static void PayCash(Form form, string amount)
        {
            Window.Steps(form, "=" + amount, "OnEnter");
            if (form.Visible) ((Paids)form).OnShortCutKey(Keys.F6);
        }

        [Fact]
        public void ASaleEarnsCashBackAndALaterBillIsPartlyPaidFromIt()
        {
            // The seed's ProfitApp service (static items 7911, 8023) with the sector's credentials (sp_PosGetStaticneStavkeKonfiguracijaOrgJedinica).
            using (var service = new StandIns.Services.ProfitApp(8097, "till", "secret"))
            {
                service.Balances["4711"] = 0m;
                // The Loyalty button is beside the keypads, shown in touch mode.
                Window till = fixture.LogOn(touch: true);
                Assert.Equal("True", till.Read("buttonLoyalty.Visible"));

                // Collect: Loyalty, the first choice (SAKUPLJANJE BODOVA), the payment in cash, then the customer's code.
                till.Type("1001\n1002\n");
                till.Answer("LoyaltyButtonChoice", "OnEnter");
                till.Answer("Paids", "=300", "OnEnter", "buttonOk_Clicked");
                till.Answer("ManualCodeNumeric", "=4711", "OnEnter");
                till.Press("buttonLoyalty_Clicked");
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
                // A tenth of the bill (204.99) earned, and kept with the saved receipt.
                Assert.Equal(20.50m, service.Balances["4711"]);
                var earned = fixture.Rows("pos_RacunZaglavljeProfitApp").Last();
                Assert.Equal(new object[] { (int)ProfitAppRequestType.CashBack, "4711", 20.50m }, new object[] { (int)earned[5], (string)earned[6], (decimal)earned[4] });

                // Pay: Loyalty, the second choice (PLAĆANJE BODOVIMA), 15.00 from the balance, the code, the rest in cash.
                till.Type("1001\n");
                till.Answer("LoyaltyButtonChoice", "Down", "OnEnter");
                till.Answer("Amount", "=15", "OnEnter");
                till.Answer("ManualCodeNumeric", "=4711", "OnEnter");
                till.Answer("Paids", "=50", "OnEnter", "buttonOk_Clicked");
                till.Press("buttonLoyalty_Clicked");
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
                Assert.Equal(5.50m, service.Balances["4711"]);
                // The bill's payments: 15.00 by ProfitApp (651), the rest in cash, saved and signed (ProfitApp under Other).
                long header = (long)fixture.Rows("pos_DnevniRacunZaglavlje").Last()[0];
                Assert.Contains(fixture.Rows("pos_DnevniRacunFinTransakcija"), r => (long)r[1] == header && (int)r[2] == 651 && (decimal)r[5] == 15m);
                Assert.Equal(new[] { "Друго безготовинско плаћање: 15,00", "Готовина: 50,00" }, fixture.SignedPayments());
            }
        }
    }
}
