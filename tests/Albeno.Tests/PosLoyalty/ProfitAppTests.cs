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
    /// <summary>ProfitApp in the till's main window (<see cref="TillFixture"/>), on the ProfitApp stand-in: the payment dialog as
    /// Master opens it at the bill's close (PaidsFactory, OnPaids, owned by Master, on its fiscal device); cash-back collected,
    /// paying from it, and the revert on a dropped receipt.</summary>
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

        /// <summary>The logged-on clerk's sector has the ProfitApp service on this port. The sector's credentials are kept
        /// encrypted with the key the tree leaves as a placeholder, so they are set here as the decrypted configuration.</summary>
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
        public void CashBackIsEarnedAfterASaleShownOnItsSlipAndRevertedWhenTheReceiptIsDropped()
        {
            long earned = (long)fixture.Run(CashBack);
            // The revert is recorded as a cancel of the earned transaction (TransactionFlag, ID_Code, TransactionIdReference).
            var cancel = fixture.Rows("pos_RacunZaglavljeProfitApp").Last();
            Assert.Equal(new object[] { (int)ProfitAppRequestType.Cancel, "4711", earned }, new object[] { (int)cancel[5], (string)cancel[6], (long)cancel[9] });
        }

        static object CashBack(Window till, int port)
        {
            using (var service = new StandIns.Services.ProfitApp(port, "till", "secret"))
            {
                service.Balances["4711"] = 0m;
                Host host = Service(till.Host, port);
                Draft draft = Sale(300m, 200m);

                // The cashier pressed PROFITAPP (collect): the payment dialog, then the customer's code.
                till.Answer("Paids", form => PayCash(form, "500"));
                till.Answer("ManualCodeNumeric", "=4711", "OnEnter");
                IPaids paids = Payments(host, till.Master.Fiscal, draft, till.Master, ProfitAppRequestType.CashBack);
                paids.Start(null);
                paids.ShowDialog(till.Master);
                paids.SetCashBacks(draft, till.Master);
                TillFixture.Quiet(till.Unexpected());
                Assert.Equal(ProfitAppRequestType.CashBack, paids.CheckProfitAppTransType);
                PaymentCollection payments = paids.Result;
                Assert.Equal(500m, payments.Total);
                Assert.Equal(50m, payments.PaymentsCashBack.CashBack);
                Assert.Equal(50m, service.Balances["4711"]);

                // The bill closes on a draft made again from the receipt, with these payments; its slip (Master.OnDraft).
                Draft closed = Sale(300m, 200m);
                closed.Payments = payments;
                var slip = new ProfitAppSlipManager(closed).GenerateSlip().Single().Cast<string>().ToList();
                Assert.Contains("ID:" + "4711".PadLeft(29), slip);
                // Amounts in the company's language, as Master's start sets the formats.
                Assert.Contains("Iznos racuna:" + 500m.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull).PadLeft(19), slip);
                Assert.Contains("Prikupljeno racunom:" + 50m.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull).PadLeft(12), slip);

                // The bill is not closed (the printer refused it): the receipt is dropped and the cash-back reverted (RevertPaidsAndReceipt).
                paids.RevertTransaction(closed, till.Master);
                Assert.Equal(0m, service.Balances["4711"]);
                return payments.PaymentsCashBack.TransactionId;
            }
        }

        [Fact]
        public void PartOfABillIsPaidFromTheCashBackBalance()
        {
            fixture.Run(PayFromBalance);
        }

        static object PayFromBalance(Window till, int port)
        {
            using (var service = new StandIns.Services.ProfitApp(port, "till", "secret"))
            {
                service.Balances["4711"] = 250m;
                Host host = Service(till.Host, port);
                Draft draft = Sale(300m, 200m);

                // The cashier pressed PROFITAPP (pay): the amount from the balance, the customer's code, then the rest in cash.
                till.Answer("Amount", "=200", "OnEnter");
                till.Answer("ManualCodeNumeric", "=4711", "OnEnter");
                till.Answer("Paids", form => PayCash(form, "300"));
                IPaids paids = Payments(host, till.Master.Fiscal, draft, till.Master, ProfitAppRequestType.Payment);
                paids.Start(null);
                paids.ShowDialog(till.Master);
                paids.SetCashBacks(draft, till.Master);
                TillFixture.Quiet(till.Unexpected());

                Assert.Equal(50m, service.Balances["4711"]);
                PaymentCollection payments = paids.Result;
                Assert.Equal(new[] { 200m, 300m }, payments.Cast<Payment>().Select(p => p.Total));
                Assert.Equal(ProfitAppRequestType.Payment, payments.PaymentsCashBack.AppRequestType);
                Assert.Equal("200.00", payments.PaymentsCashBack.RequestParameter.BaseAmount);
                return null;
            }
        }
    }
}
