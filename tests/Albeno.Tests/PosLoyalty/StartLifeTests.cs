using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Albeno.Pos;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.StartLife;
using Albeno.Tests.PosData;
using Albeno.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>StartLife on a logged-on till, on the LifeStart stand-in: the card's balance, the points a sale sends
    /// after the bill (OnDraftApiRequestCommander's steps), their log, and the refund Host.Back sends (BackOnApiManager).</summary>
    [Collection("PosData")]
    public class StartLifeTests
    {
        private const int IdUsluga = 9001;
        private readonly PosDatabase database;

        public StartLifeTests(PosDatabase database)
        {
            this.database = database;
        }

        /// <summary>The sector's StartLife settings (static items 8252-8257), as StartLifeConfigurations gives them.</summary>
        private class Configured : IHostConfigurations
        {
            public HostConfiguration Configuration;
            public HostConfiguration GetHostConfiguration() => Configuration;
            public HostConfigurationType GetHostConfigurationType => HostConfigurationType.LifeStart;
        }

        private JArray Rows(string table) => (JArray)JObject.Parse(database.Tables())[table]["rows"];

        [Fact]
        public void BalanceIsReadPointsOfASaleAreSentAndLoggedAndARefundTakesThemBack()
        {
            int port = Ports.Free();
            using (var service = new StandIns.Services.LifeStart(port, "till", "secret"))
            {
                service.Points["4400"] = 100m;
                Host host = ProfitAppTests.Till(database, Ports.Free());
                var configuration = new HostConfiguration { UserName = "till", PassWord = "secret", PrimaryUrl = "http://127.0.0.1:" + port, TimeOutMillisec = 5000, Args = IdUsluga.ToString(), Validated = true };
                host.ConfigurationCollection.AddDataTypeConfiguration(new Configured { Configuration = configuration });

                Assert.Equal(100m, new LifeStartGetPointsRequest(host, new LifeStartConfigurator(host, configuration)).LifeStartResult("4400").LifeAmount);

                // The StartLife receipt modifier puts the request on the draft at the bill's close.
                Draft draft = ProfitAppTests.Sale(300m, 200m);
                string json = new SetPointsRequestGenerator(host, 1, new GetBufferDiscountPerformerParameter("4400", 0m, Guid.NewGuid().ToString()), 500m, 500m, 0m).PrepareRequestSerialize();
                draft.ApiRequestJsonList.Add(new DraftApiRequest(DraftApiRequestJsonType.StartLife, json));

                IDraftApiRequestCommand command = DraftApiRequestCommandFactory.Create(draft, host);
                Assert.Null(command.ExecuteRequest(draft.GuidHeaderReceipt).Error);
                command.LogResults();
                Assert.Equal(600m, service.Points["4400"]);
                var logged = Rows("pos_RacunZaglavljeStartLife").Last();
                Assert.Equal(new object[] { "4400", 500m }, new object[] { (string)logged[11], (decimal)logged[13] });

                // The sale's items come back: the refund sends the points with the opposite sign.
                var backs = new BackCollection { GuidReceiptBacksNew = Guid.NewGuid() };
                backs.Add(new Back(1, "ARTIKAL 1", 1, 300m, 300m, 0, 1, 1, 1, false, 20m, 1, "8600000000001", "kom", DateTime.Now, "", 0, "", false, 0, "", "1", 1, "Petrovic Petar", 0, false,
                    new DraftItemFrofitAppFlags(), new DraftPropertyItem(DraftPropertyType.StartLifeDiscountItem, true)) { Count = 1 });
                var insertHelper = new BacksOnInsertApiItemCollection();
                insertHelper.Add(BacksOnInsertApiType.StartLife, new BacksOnInsertApiItem(BacksOnInsertApiType.StartLife, "4400"));
                insertHelper.Add(BacksOnInsertApiType.StartLifeRefundsRequestId, new BacksOnInsertApiItem(BacksOnInsertApiType.StartLifeRefundsRequestId, Guid.NewGuid().ToString()));
                insertHelper.Add(BacksOnInsertApiType.BillNoRefunds, new BacksOnInsertApiItem(BacksOnInsertApiType.BillNoRefunds, "1-1"));
                using (var connection = new SqlConnection(host.ConnectionString))
                {
                    connection.Open();
                    var sql = new SqlCommand("", connection) { CommandType = CommandType.StoredProcedure };
                    Assert.Null(BackOnApiManager.Create(insertHelper, sql, host, backs).ExecuteErrors());
                }
                Assert.Equal(300m, service.Points["4400"]);
            }
        }
    }
}
