using System;
using System.Linq;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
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
    /// <summary>StartLife on a logged-on till, on the LifeStart stand-in, through the till's own steps: the receipt
    /// modifiers made at log-on (ReceiptModifiersManager, which registers the sector's StartLife settings and makes the
    /// StartLife modifier), the card read by the StartLife manager (StartLifeManageFactory), the points request the
    /// modifier puts on the draft at the bill's close, the request run after the sale (OnDraftApiRequestCommander, as
    /// Master.OnDraft runs it) and its log, and the refund Host.Back sends with the receipt's card.</summary>
    [Collection("PosData")]
    public class StartLifeTests
    {
        private readonly PosDatabase database;

        public StartLifeTests(PosDatabase database)
        {
            this.database = database;
        }

        /// <summary>What the main window answers the receipt modifiers: the StartLife card its StartLife manager read and
        /// the top-up the cashier enters in the StartLifePayment dialog (Master.AskForBuffer, Master.AskForCount), and the
        /// discounts' messages to the cashier (Master.Report), kept here.</summary>
        private sealed class MainWindow : IGetCountDiscountPerformer, IGetBufferDiscountPerformer, IDiscountReporter
        {
            internal readonly System.Collections.Generic.List<string> Reported = new System.Collections.Generic.List<string>();

            public void Report(int ptr, string message) => Reported.Add(message);

            internal IStartLifeManage StartLife = new StartLifeManageNull();

            public IGetBufferDiscountPerformerParameter AskForBuffer() => StringBufferParametersConverter.Convert(StartLife);

            public decimal AskForCount(IGetBufferDiscountPerformerParameter buffer, decimal totalReceipt)
            {
                using (var dialog = new StartLifePayment(buffer, totalReceipt))
                {
                    dialog.ShowDialog();
                    return dialog.DialogResult == DialogResult.OK && dialog.TotalAmount > 0 ? dialog.TotalAmount : 0m;
                }
            }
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
                var window = new MainWindow();
                IPosConfiguration configuration = new PosConfigurationManagerFactory().Create().Create();
                configuration.PosNumber = 1;
                var host = new Host(configuration, null, window, null, window, window);
                Assert.Null(host.GetStaticItems());
                Setup.Initialize(host.ConnectionString);
                ProfitAppTests.LogOn(host, Ports.Free());
                // The sector's StartLife settings (static items 8252-8257, the service item being 1002).
                var items = host.User.Point.StaticItems;
                items[StaticItemType.StartLifeUrl] = new StaticItem(StaticItemType.StartLifeUrl, StaticItemDataType.String, "http://127.0.0.1:" + port);
                items[StaticItemType.StartLifeUserName] = new StaticItem(StaticItemType.StartLifeUserName, StaticItemDataType.String, "till");
                items[StaticItemType.StartLifePassword] = new StaticItem(StaticItemType.StartLifePassword, StaticItemDataType.String, "secret");
                items[StaticItemType.StartLifeTimeout] = new StaticItem(StaticItemType.StartLifeTimeout, StaticItemDataType.Integer, "5");
                items[StaticItemType.StartLifeIdUsluga] = new StaticItem(StaticItemType.StartLifeIdUsluga, StaticItemDataType.Integer, "1002");
                items[StaticItemType.StartLifeChainId] = new StaticItem(StaticItemType.StartLifeChainId, StaticItemDataType.String, "7");

                // Log-on (Master.passwordStart_EditsEnter): the receipt, its modifiers, then the StartLife manager.
                IFiscal fiscal = Fiscals.Get("fp000", null, null, null);
                ReceiptObjectsFactory.Initialize(fiscal, null);
                var receipts = new Receipts();
                receipts.PassConnectionString(host.ConnectionString);
                receipts.User = host.User;
                var manager = new ReceiptModifiersManager(host);
                receipts.AcceptorsManager = manager;
                manager.RefreshGlobal(receipts, new DiscountForcedConfigurationCollection());
                manager.RefreshModifiers(receipts);
                window.StartLife = StartLifeManageFactory.Create(host, new Shortcuts());

                // The customer's StartLife card: its balance.
                window.StartLife.CardInfo("4400");
                Assert.Equal(100m, window.StartLife.Buffer.LifeAmount);

                // Two items (65.00 and 139.99); at the bill's close the cashier enters no top-up.
                foreach (int ptr in new[] { 1001, 1002 })
                {
                    var record = ReceiptObjectsFactory.Instance.CreateRecord();
                    var item = ReceiptObjectsFactory.Instance.CreateItem();
                    Assert.Null(host.Record(record, item, 1, ptr, null, 0));
                    Assert.Null(receipts.Add(record, item, host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), null));
                }
                cashier.Answer("StartLifePayment", form => Cashier.Press(form, "OnEscape"));
                manager.ModifyReceipt(BillClosingType.Normal, receipts.Receipt);
                Draft draft = receipts.Draft();
                manager.ModifyDraft(BillClosingType.Normal, draft);
                Assert.NotNull(draft.ApiRequestJsonList.GetFirstByType(DraftApiRequestJsonType.StartLife));

                // After the sale.
                new OnDraftApiRequestCommander(host, fiscal).Executor(draft, owner);
                Assert.True(cashier.Unexpected.Count == 0, string.Join("\n", cashier.Unexpected));
                Assert.Equal(304.99m, service.Points["4400"]);
                var logged = Rows("pos_RacunZaglavljeStartLife").Last();
                Assert.Equal(new object[] { draft.GuidHeaderReceipt.ToString(), "4400", 204.99m }, new object[] { (string)logged[1], (string)logged[11], (decimal)logged[13] });

                // The first item comes back (Backs.buttonOk_Clicked, on the receipt as Host loads it: its StartLife card, no
                // ProfitApp, refunded in cash): the refund takes its points back.
                var backs = new BackCollection { GuidReceiptHeader = draft.GuidHeaderReceipt, BufferCodeStartLife = "4400", ProfitAppOnBacks = new ProfitAppResponseOnBacks(), IdPaymentBacks = 1 };
                backs.Add(new Back(1, "ARTIKAL 1", 1, 65m, 65m, 0, 1, 1, 1, false, 20m, 1, "8600000000001", "kom", DateTime.Now, "", 0, "", false, 0, "", "1", 1, "Petrovic Petar", 0, false,
                    new DraftItemFrofitAppFlags(), new DraftPropertyItem(DraftPropertyType.StartLifeDiscountItem, true)) { Count = 1 });
                Assert.Null(host.Back(backs, DateTime.Now, new BacksOnInsertApiItemCollectionGenerator().OnBacksRegular(true, backs.BufferCodeStartLife, "1-1")));
                Assert.Equal(239.99m, service.Points["4400"]);
            }
        }
    }
}
