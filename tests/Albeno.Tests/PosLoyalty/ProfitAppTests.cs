using System;
using Point = System.Drawing.Point;
using System.Linq;
using Albeno.Pos;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosData;
using Albeno.Tests.Support;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>ProfitApp cash-back on a logged-on till, on the ProfitApp stand-in: the steps OnPaids runs after a sale and on a receipt drop.</summary>
    [Collection("PosData")]
    public class ProfitAppTests
    {
        private readonly PosDatabase database;

        public ProfitAppTests(PosDatabase database)
        {
            this.database = database;
        }

        /// <summary>A logged-on till whose sector has the ProfitApp service. The sector's credentials are kept
        /// encrypted with the key the tree leaves as a placeholder, so they are set here as the decrypted configuration.</summary>
        internal static Host Till(PosDatabase database, int port)
        {
            Host host = database.NewHost();
            // At start the till reads its company's data; then the clerk logs on.
            Assert.Null(host.GetCompanyData(1, new CompanyData()));
            Assert.Null(host.Logon("1111", 0));
            HostConfiguration configuration = host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.ProfitApp);
            configuration.PrimaryUrl = "http://127.0.0.1:" + port;
            configuration.UserName = "till";
            configuration.PassWord = "secret";
            configuration.TimeOutMillisec = 5000;
            configuration.Validated = true;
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

        private static WaitProgress Wait() => WaitProgress.Show("UPISA BODOVA U TOKU", new Point(0, 0), 5, 0f, 100, new Point(365, 5), new Point(132, 5), Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Fonts.Regular8);

        [Fact]
        public void CashBackIsEarnedAfterASaleShownOnItsSlipAndRevertedWhenTheReceiptIsDropped()
        {
            int port = Ports.Free();
            using (var service = new StandIns.Services.ProfitApp(port, "till", "secret"))
            {
                service.Balances["C-1"] = 0m;
                Host host = Till(database, port);
                Draft draft = Sale(300m, 200m);

                string requestId = new RequestIdGenerator().RequestId;
                ProfitAppPaymentResponceError earned = new ProfitAppCommandCashBack(host, "C-1", draft, Wait()).Request(requestId);
                Assert.Null(earned.Error);
                Assert.Equal("50.00", earned.Responce.cashback);
                Assert.Equal(50m, service.Balances["C-1"]);

                // As OnPaids keeps it on the payment, and the bill's close prints it.
                draft.Payments.PaymentsCashBack = new PaymentsCashBack
                {
                    RequestId = earned.Responce.request_id, TransactionId = long.Parse(earned.Responce.transaction_id),
                    CashBack = decimal.Parse(earned.Responce.cashback, System.Globalization.CultureInfo.InvariantCulture),
                    AppRequestType = ProfitAppRequestType.CashBack, RequestParameter = earned.RequestParameters
                };
                var slip = new ProfitAppSlipManager(draft).Slip().Cast<string>().ToList();
                Assert.Contains("ID:" + "C-1".PadLeft(29), slip);
                Assert.Contains("Iznos racuna:" + "500,00".PadLeft(19), slip);
                Assert.Contains("Prikupljeno racunom:" + "50,00".PadLeft(12), slip);

                // Dropped receipt: the cash-back is reverted with the token the till kept in its database.
                ProfitAppCancelResponceError reverted = new ProfitAppCommandCancel(host, draft, 0m, new RequestIdGenerator().RequestId).Request();
                Assert.Null(reverted.Error);
                Assert.Equal(0m, service.Balances["C-1"]);
            }
        }
    }
}
