using System;
using Albeno.Tests.Support;
using InstantPaymentHelperUtil;
using Xunit;

namespace Albeno.Tests.Loyalty
{
    [Collection("Loyalty")]
    public class InstantPaymentTests : IDisposable
    {
        private readonly LoyaltyDatabase database;
        private readonly StandIns.Services.InstantPayment service;

        public InstantPaymentTests()
        {
            int port = Ports.Free();
            // The service address is static item 6576 of the till's database.
            database = new LoyaltyDatabase(seed => seed.Replace("http://127.0.0.1:8092/", "http://127.0.0.1:" + port + "/"));
            service = new StandIns.Services.InstantPayment(port);
            InstantPaymentHelper.InitializePaths(false, database.ConnectionString);
        }

        public void Dispose()
        {
            service.Dispose();
            database.Dispose();
        }

        [Fact]
        public void PaymentIsApprovedAndItsStatusReadUntilReversed()
        {
            DateTime when = new DateTime(2026, 12, 14, 10, 30, 5);
            var paid = InstantPaymentHelper.RequestToPay("T0001", "MSMP0001", "000101", when, "000042", 1234.5m, "QR-DATA");
            Assert.True(paid.IsOK, paid.ErrorMessage);
            Assert.Equal(1234.5m, paid.TransactionAmount);
            Assert.Equal(when, paid.TransactionDateTime);

            var status = InstantPaymentHelper.CheckCreditTransferStatus("T0001", "MSMP0001", "000101", when, "000042");
            Assert.True(status.IsOK);
            Assert.Equal(paid.CreditTransferIdentificator, status.CreditTransferIdentificator);

            Assert.True(InstantPaymentHelper.UserPaymentReturn("T0001", "MSMP0001", "000101", when, "000042").IsOK);
            Assert.Equal("01", InstantPaymentHelper.CheckCreditTransferStatus("T0001", "MSMP0001", "000101", when, "000042").ResponseCode);
        }
    }
}
