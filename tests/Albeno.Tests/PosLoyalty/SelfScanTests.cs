using System;
using System.Linq;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Tests.Loyalty;
using Albeno.Tests.Support;
using FraudManagementHelperUtil;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>A self-scanned basket taken over at the till: the steps FraudManagementProxy runs, on the fraud service stand-in.</summary>
    [Collection("Loyalty")]
    public class SelfScanTests : IDisposable
    {
        private readonly LoyaltyDatabase database;
        private readonly FraudService service;
        private readonly FraudMConfiguration configuration = new FraudMConfiguration() { UserName = "mpc", PassWord = "mpc-pass", PartnerId = 7140, LocationCode = 101 };

        public SelfScanTests()
        {
            int port = Ports.Free();
            // The service address is static item 6150 of the till's database.
            database = new LoyaltyDatabase(seed => seed.Replace("http://127.0.0.1:8096/", "http://127.0.0.1:" + port + "/"));
            service = new FraudService(port, "mpc", "mpc-pass") { RescanPercent = 50 };
            FraudManagementHelper.InitializePaths(false, database.ConnectionString, 1, 1);
            service.Put(77, "CRD-1",
                new FraudService.Item() { barcode = "8600000000011", internalCode = "11", name = "MLEKO", quantity = 3, price = 12500 },
                new FraudService.Item() { barcode = "2100000000001", internalCode = "21", name = "SIR", quantity = 1.25m, price = 98000, FlagVaga = 1 });
        }

        public void Dispose()
        {
            service.Dispose();
            database.Dispose();
        }

        [Fact]
        public void BasketIsLoadedCheckedByARescanAndFinished()
        {
            var scan = new ScanQRCode(77, "CRD-1");
            var shopping = new MScanShoppingResponse(configuration);
            MScanResponse closed = shopping.CloseShoppingResponse(scan);
            Assert.False(closed.Response.isError);
            // Pieces once per unit, the weighed item once.
            Assert.Equal(new[] { "8600000000011", "8600000000011", "8600000000011", "2100000000001" }, shopping.GetItems2Load(scan).Items);

            var fraud = new FraudManagement(configuration, scan);
            Assert.Equal(FraudResponseType.OK, fraud.OpenBasketResponse().FraudResult);
            FraudManagementCloseBasketResponse close = fraud.CloseBasketResponse(closed.ShoppedItems, closed.CouponList);
            Assert.Equal(FraudResponseType.OK, close.FraudResult);
            Assert.Equal(FraudRescanType.PartialRescan, close.RescanType);
            Assert.Equal(3, close.RescanProductCount);

            // The cashier finds two of the three pieces.
            var rescanned = closed.ShoppedItems.Where(i => i.scanCode == "8600000000011").Select(i => new FraudManagementHelper.MBSItem() { internalCode = i.internalCode, name = i.name, scanCode = i.scanCode, quantity = 2, priceBruto = 125 }).ToList();
            FraudManagementScanResponse rescan = fraud.RescanBasketResponse(rescanned, close.RescanType, close.RescanProductCount);
            Assert.True(rescan.RescanFault);
            Assert.Equal(1m, rescan.Differences.Single().Quantity);

            Assert.Equal(FraudResponseType.OK, fraud.FinishResponse().FraudResult);
            Assert.False(shopping.FinishShoppingResponse(scan).Response.isError);
            Assert.True(service.Baskets[77].finished);
        }

        [Fact]
        public void RefusedCredentialsAndAFractionalPieceStopTheTakeover()
        {
            var scan = new ScanQRCode(77, "CRD-1");
            configuration.PassWord = "wrong";
            Assert.Equal(FraudResponseType.ERROR, new FraudManagement(configuration, scan).OpenBasketResponse().FraudResult);

            service.Put(78, "CRD-2", new FraudService.Item() { barcode = "8600000000028", name = "HLEB", quantity = 2.5m, price = 6000 });
            var shopping = new MScanShoppingResponse(configuration);
            shopping.CloseShoppingResponse(new ScanQRCode(78, "CRD-2"));
            Assert.StartsWith("KOMADNI ARTIKAL SADRŽI NEDOZVOLJENU KOLIČINU", shopping.GetItems2Load(new ScanQRCode(78, "CRD-2")).Message);
        }
    }
}
