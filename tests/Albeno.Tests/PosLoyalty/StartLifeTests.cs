using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosData;
using Albeno.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>StartLife on a logged-on till (<see cref="Till"/>), on the LifeStart stand-in, through the till's own steps: the receipt
    /// modifiers made at log-on (ReceiptModifiersManager, which registers the sector's StartLife settings and makes the
    /// StartLife modifier), the card read by the StartLife manager (StartLifeManageFactory), the points request the
    /// modifier puts on the draft at the bill's close, the request run after the sale (OnDraftApiRequestCommander, as
    /// Master.OnDraft runs it) and its log, and the refund Host.Back's API step sends with the receipt's card.</summary>
    [Collection("PosData")]
    public class StartLifeTests
    {
        private readonly PosDatabase database;

        public StartLifeTests(PosDatabase database)
        {
            this.database = database;
        }

        private JArray Rows(string table) => (JArray)JObject.Parse(database.Tables())[table]["rows"];

        [Fact]
        public void BalanceIsReadPointsOfASaleAreSentAndLoggedAndARefundTakesThemBack()
        {
            int port = Ports.Free();
            using (var service = new StandIns.Services.LifeStart(port, "till", "secret"))
            using (var cashier = new Cashier())
            using (var owner = new Form())
            {
                service.Points["4400"] = 100m;
                // The sector's StartLife settings (static items 8252-8257, the service item being 1002).
                var till = new Till(host =>
                {
                    Till.Set(host, StaticItemType.StartLifeUrl, StaticItemDataType.String, "http://127.0.0.1:" + port);
                    Till.Set(host, StaticItemType.StartLifeUserName, StaticItemDataType.String, "till");
                    Till.Set(host, StaticItemType.StartLifePassword, StaticItemDataType.String, "secret");
                    Till.Set(host, StaticItemType.StartLifeTimeout, StaticItemDataType.Integer, "5");
                    Till.Set(host, StaticItemType.StartLifeIdUsluga, StaticItemDataType.Integer, "1002");
                    Till.Set(host, StaticItemType.StartLifeChainId, StaticItemDataType.String, "7");
                });
                Host host = till.Host;
                var window = till.Window;
                // After the receipt modifiers (which registered the StartLife settings), the StartLife manager.
                window.StartLife = StartLifeManageFactory.Create(host, new Shortcuts());

                // The customer's StartLife card: its balance.
                window.StartLife.CardInfo("4400");
                Assert.Equal(100m, window.StartLife.Buffer.LifeAmount);

                // Two items (65.00 and 139.99); at the bill's close the cashier enters no top-up.
                till.Add(1001, 1);
                till.Add(1002, 1);
                cashier.Answer("StartLifePayment", form => Cashier.Press(form, "OnEscape"));
                Draft draft = till.Close();
                Assert.NotNull(draft.ApiRequestJsonList.GetFirstByType(DraftApiRequestJsonType.StartLife));

                // After the sale.
                new OnDraftApiRequestCommander(host, till.Fiscal).Executor(draft, owner);
                Assert.True(cashier.Unexpected.Count == 0, string.Join("\n", cashier.Unexpected));
                Assert.Equal(304.99m, service.Points["4400"]);
                var logged = Rows("pos_RacunZaglavljeStartLife").Last();
                Assert.Equal(new object[] { draft.GuidHeaderReceipt.ToString(), "4400", 204.99m }, new object[] { (string)logged[1], (string)logged[11], (decimal)logged[13] });

                // The bread comes back (Backs.buttonOk_Clicked, on the receipt as Host loads it: its StartLife card; the refund's
                // header key as Host.Back gives it): the refund takes its points back.
                var backs = new BackCollection { GuidReceiptHeader = draft.GuidHeaderReceipt, BufferCodeStartLife = "4400", GuidReceiptBacksNew = Guid.NewGuid() };
                backs.Add(new Back(1001, "Hleb beli 500g", 1, 65m, 65m, 0, 1, 1001, 1001, false, 20m, 1, "", "kom", DateTime.Now, "", 0, "", false, 0, "", "1", 1, "Petrovic Petar", 0, false,
                    new DraftItemFrofitAppFlags(), new DraftPropertyItem(DraftPropertyType.StartLifeDiscountItem, true)) { Count = 1 });
                // Host.Back's step for the APIs (BackOnApiManager on Host.Back's command), with the insert helper Backs makes;
                // the refund receipt itself is not saved, so the PosData day stays empty for the X report test.
                var insertHelper = new BacksOnInsertApiItemCollectionGenerator().OnBacksRegular(true, backs.BufferCodeStartLife, "1-1");
                using (var connection = new SqlConnection(host.ConnectionString))
                {
                    connection.Open();
                    var command = new SqlCommand("", connection) { CommandType = CommandType.StoredProcedure };
                    Assert.Null(BackOnApiManager.Create(insertHelper, command, host, backs).ExecuteErrors());
                }
                Assert.Equal(239.99m, service.Points["4400"]);
            }
        }
    }
}
