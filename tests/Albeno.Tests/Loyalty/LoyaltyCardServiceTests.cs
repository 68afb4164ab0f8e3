using System;
using System.Collections.Generic;
using System.Linq;
using Albeno.Tests.Support;
using LoyaltyCardHelperUtil;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.Loyalty
{
    [Collection("Loyalty")]
    public class LoyaltyCardServiceTests : IDisposable
    {
        private readonly LoyaltyDatabase database = new LoyaltyDatabase();
        private readonly LoyaltyCardService service;

        public LoyaltyCardServiceTests()
        {
            // The helper keeps its retry queue on the local instance and the service's back end reads the
            // appSettings SqlServer (127.0.0.1\LOYALTY): both reach the stand-in through its SQL Browser answer.
            database.Server.StartBrowser(1434);
            int port = Ports.Free();
            // The back end reads its appSettings through ConfigurationManager. Under Mono, the first SOAP client the till's
            // code makes (SoapHttpClientProtocol) switches this process's ConfigurationManager to System.Web's configuration,
            // which has no appSettings here; so the service runs in an AppDomain of its own, as on its own server. The domain
            // is not unloaded: Mono aborts in WCF in a new domain after one was unloaded.
            AppDomain domain = AppDomain.CreateDomain("LoyaltyCardService", null, AppDomain.CurrentDomain.SetupInformation);
            service = (LoyaltyCardService)domain.CreateInstanceAndUnwrap(typeof(LoyaltyCardService).Assembly.FullName, typeof(LoyaltyCardService).FullName, false, 0, null, new object[] { port }, null, null);
            LoyaltyCardHelper.Initialize(@"Data Source=dbserver\LOYALTY;Initial Catalog=hubie_pos;User ID=sa;Password=pos", 30000, 1, 1, "http://127.0.0.1:" + port + "/LoyaltyCardService.svc");
        }

        public void Dispose()
        {
            service.Dispose();
            database.Dispose();
        }

        private static SetTransactionOnLine Sale(string receipt)
        {
            var payments = new List<TipoviPlacanjaOnLine> { new TipoviPlacanjaOnLine { Amount = 1500, PaymentId = 1, CurrencyCode = "RSD" } };
            var items = new List<StavkeRacuna> { new StavkeRacuna { IdArtikal = 5, Price = 1500, Quantity = 1, Bodovi = 15 } };
            return new SetTransactionOnLine(payments, new List<UstedaPoKuponima>(), items, 15, "1000001", 1, 1, 1, 1, DateTime.Now, receipt, Guid.NewGuid()) { TransakcijaIznosUkupan = 1500 };
        }

        [Fact]
        public void CardInfoAndVoucherStatusComeFromTheLoyaltyDatabase()
        {
            LoyaltyCardInfo card = LoyaltyCardHelper.GetCardInfo("1000001", 1);
            Assert.True(card.IsOK, card.ErrorMessage);
            Assert.Equal("Marko Markovic", card.Customer.Name);
            Assert.Equal(120, card.Points.TotalPoints);
            Assert.Equal(new[] { VoucherStatusType.Active, VoucherStatusType.Used }, card.Vouchers.Select(v => v.VoucherStatus).ToArray());

            VoucherStatusInfo voucher = LoyaltyCardHelper.GetSetVoucherInfo("2000000000017");
            Assert.True(voucher.IsOK, voucher.ErrorMessage);
            Assert.Equal(VoucherStatusType.Active, voucher.VoucherStatus);
            Assert.Equal(500m, voucher.Amount);
        }

        [Fact]
        public void SaleIsPostedThroughTheServiceOrQueuedWhenItIsDown()
        {
            LoyaltyCardInfo posted = LoyaltyCardHelper.SetTransaction(Sale("R-77"));
            Assert.True(posted.IsOK, posted.ErrorMessage);
            Assert.Equal(15, posted.Points.PointsFromCurrentTransaction);
            Assert.Equal(120, posted.Points.PointsBeforeCurrentTransaction);

            service.Dispose();
            LoyaltyCardInfo failed = LoyaltyCardHelper.SetTransaction(Sale("R-78"));
            Assert.Equal(-1, failed.ResultCode);

            Assert.Equal("R-77", (string)database.Rows("LoyaltyTransakcija").Single()[2]);
            Assert.Equal("R-78", (string)database.Rows("LoyaltyCardTransactionForRetry").Single()[10]);
        }

        [Fact]
        public void InternalCardVoucherReservationIsQueuedWithItsStoreRegisterAndCashierWhenTheServiceIsDown()
        {
            LoyaltyCardHelper.InitializeInternalCardOnly(@"Data Source=dbserver\LOYALTY;Initial Catalog=hubie_pos;User ID=sa;Password=pos", 30000, 1, 1, "http://127.0.0.1:" + Ports.Free() + "/LoyaltyCardService.svc");
            VoucherStatusInfo failed = LoyaltyCardHelper.GetSetVoucherInfo("2000000000017", VoucherStatusType.Reserved, null, 7, 3, 12);
            Assert.Equal(-1, failed.ResultCode);

            var row = database.Rows("LoyaltyCardTransactionForRetry").Single();
            Assert.Equal(3, (int)row[1]);
            Assert.Equal("2000000000017", (string)row[10]);
            Assert.Equal(new int?[] { 7, 3, 12 }, new[] { (int?)row[7], (int?)row[8], (int?)row[14] });
        }
    }
}
