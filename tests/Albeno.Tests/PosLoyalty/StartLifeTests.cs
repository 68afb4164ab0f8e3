using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Albeno.Pos;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosTill;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>StartLife in the till's main window (<see cref="TillFixture"/>), on the LifeStart stand-in, through Master's own steps:
    /// the receipt modifiers and the StartLife card reader its log-on makes of the sector's StartLife settings, the card read,
    /// the points request the modifier puts on the draft at the bill's close (the top-up asked by Master.AskForCount), the request
    /// run after the sale (OnDraftApiRequestCommander, as Master.OnDraft runs it) and its log, and the refund Host.Back's API step
    /// sends with the receipt's card.</summary>
    [Collection("PosTill")]
    public class StartLifeTests
    {
        readonly TillFixture fixture;

        public StartLifeTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void BalanceIsReadPointsOfASaleAreSentAndLoggedAndARefundTakesThemBack()
        {
            // The sector's StartLife settings (static items 8252-8257, the service item being 1002).
            string receipt = (string)fixture.Run(SaleAndRefund, 0,
                (StaticItemType.StartLifeUrl, StaticItemDataType.String, "http://127.0.0.1:{port}"),
                (StaticItemType.StartLifeUserName, StaticItemDataType.String, "till"),
                (StaticItemType.StartLifePassword, StaticItemDataType.String, "secret"),
                (StaticItemType.StartLifeTimeout, StaticItemDataType.Integer, "5"),
                (StaticItemType.StartLifeIdUsluga, StaticItemDataType.Integer, "1002"),
                (StaticItemType.StartLifeChainId, StaticItemDataType.String, "7"));
            // The sale's points and the refund, logged.
            var rows = fixture.Rows("pos_RacunZaglavljeStartLife");
            var sale = rows[rows.Count - 2];
            var refund = rows.Last();
            Assert.Equal(new object[] { receipt, "4400", 204.99m, "4400", -65m }, new object[] { (string)sale[1], (string)sale[11], (decimal)sale[13], (string)refund[11], (decimal)refund[13] });
        }

        static object SaleAndRefund(Window till, int port)
        {
            using (var service = new StandIns.Services.LifeStart(port, "till", "secret"))
            {
                service.Points["4400"] = 100m;
                Host host = till.Host;

                // The customer's StartLife card: its balance.
                var startLife = till.Get<IStartLifeManage>("cardInfoStartLife");
                startLife.CardInfo("4400");
                Assert.Equal(100m, startLife.Buffer.LifeAmount);

                // Two items (65.00 and 139.99); at the bill's close the cashier enters no top-up.
                till.Type("1001\n1002\n");
                till.Answer("StartLifePayment", "OnEscape");
                Draft draft = till.CloseBill();
                Assert.NotNull(draft.ApiRequestJsonList.GetFirstByType(DraftApiRequestJsonType.StartLife));

                // After the sale.
                new OnDraftApiRequestCommander(host, till.Master.Fiscal).Executor(draft, till.Master);
                TillFixture.Quiet(till.Unexpected());
                Assert.Equal(304.99m, service.Points["4400"]);

                // The bread comes back (Backs.buttonOk_Clicked, on the receipt as Host loads it: its StartLife card; the refund's
                // header key as Host.Back gives it): the refund takes its points back.
                var backs = new BackCollection { GuidReceiptHeader = draft.GuidHeaderReceipt, BufferCodeStartLife = "4400", GuidReceiptBacksNew = Guid.NewGuid() };
                backs.Add(new Back(1001, "Hleb beli 500g", 1, 65m, 65m, 0, 1, 1001, 1001, false, 20m, 1, "", "kom", DateTime.Now, "", 0, "", false, 0, "", "1", 1, "Petrovic Petar", 0, false,
                    new DraftItemFrofitAppFlags(), new DraftPropertyItem(DraftPropertyType.StartLifeDiscountItem, true)) { Count = 1 });
                // Host.Back's step for the APIs (BackOnApiManager on Host.Back's command), with the insert helper Backs makes.
                var insertHelper = new BacksOnInsertApiItemCollectionGenerator().OnBacksRegular(true, backs.BufferCodeStartLife, "1-1");
                using (var connection = new SqlConnection(host.ConnectionString))
                {
                    connection.Open();
                    var command = new SqlCommand("", connection) { CommandType = CommandType.StoredProcedure };
                    Assert.Null(BackOnApiManager.Create(insertHelper, command, host, backs).ExecuteErrors());
                }
                Assert.Equal(239.99m, service.Points["4400"]);
                return draft.GuidHeaderReceipt.ToString();
            }
        }
    }
}
