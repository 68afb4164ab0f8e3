using System;
using System.Linq;
using System.Net;
using Albeno.Tests.Support;
using IxdaTia;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.Loyalty
{
    [Collection("Loyalty")]
    public class SuperCardTests : IDisposable
    {
        private readonly LoyaltyDatabase database = new LoyaltyDatabase();
        private readonly SuperCard service;

        public SuperCardTests()
        {
            int port = Ports.Free();
            service = new SuperCard(port, "pos", "secret", "9000001:K100,K200");
            TelmeTec.InitializePaths(false, database.ConnectionString, 1, 1, "http://127.0.0.1:" + port + "/", 60);
        }

        public void Dispose()
        {
            service.Dispose();
            database.Dispose();
        }

        private static TelmeTec.ResponseSetTransaction Sale(string transCode, decimal amount)
        {
            var items = new[] { new TelmeTec.TRANSACTION_ITEM_INPUT { amount = amount, currencyCode = "RSD", transactionItemTypeId = 0 } };
            return TelmeTec.SET_TRANSACTION("pos", "secret", 1, "9000001", false, transCode, DateTime.Now, "1", "101", items, new TelmeTec.TRANSACTION_ITEM_PRODUCT_INPUT[0], 77, amount, null, "RSD");
        }

        [Fact]
        public void AccountInfoCountsThePointsOfTheTransactionsSent()
        {
            var before = (TelmeTec.ResponseAccountInfoV3)TelmeTec.Account_Info("pos", "secret", "9000001", "T1", false, null, null);
            Assert.True(before.IsOK);
            Assert.Equal(0m, before.accountSummary.points.currentPoints);

            Assert.True(Sale("T2", 1250m).IsOK);

            var after = (TelmeTec.ResponseAccountInfoV3)TelmeTec.Account_Info("pos", "secret", "9000001", "T3", false, null, null);
            Assert.Equal(12m, after.accountSummary.points.currentPoints);
            Assert.Equal(HttpStatusCode.Unauthorized, TelmeTec.Account_Info("pos", "wrong", "9000001", "T4", false, null, null).httpStatusCode);
        }

        [Fact]
        public void OfferIsRedeemedOnceAndConfirmed()
        {
            var redeemed = TelmeTec.REDEEM__OFFER("pos", "secret", "9000001", "R1", false, "1", "101", new[] { "K100" }, "T5");
            Assert.True(redeemed.IsOK);
            Assert.Equal(50, redeemed.redeemOffers.Single().status.statusId);
            Assert.True(TelmeTec.CONFIRM_REDEEM_OFFER("pos", "secret", redeemed.transactionId, new[] { redeemed.redeemOffers[0].subjectOfferId }).IsOK);

            var again = TelmeTec.REDEEM__OFFER("pos", "secret", "9000001", "R2", false, "1", "101", new[] { "K100" }, "T6");
            Assert.NotEqual(50, again.redeemOffers.Single().status.statusId);
        }

        [Fact]
        public void TransactionTheServiceDoesNotGetIsQueuedForRetry()
        {
            TelmeTec.InitializePaths(false, database.ConnectionString, 1, 1, "http://127.0.0.1:" + Ports.Free() + "/", 60);

            Assert.False(Sale("T7", 500m).IsOK);

            var queued = database.Rows("LayaltyTransactionForRetry").Single();
            Assert.Equal(1, (int)queued[2]);
            Assert.Contains("\"T7\"", (string)queued[1]);
        }
    }
}
