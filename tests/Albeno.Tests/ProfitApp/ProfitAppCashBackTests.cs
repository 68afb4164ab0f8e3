using System;
using System.Collections.Generic;
using Albeno.Tests.Support;
using ProfitAppAPIv2;
using Xunit;

namespace Albeno.Tests.ProfitApp
{
    public class ProfitAppCashBackTests
    {
        private static ProfitAppPaymentParameter Payment(string card, string amount) => new ProfitAppPaymentParameter
        {
            RequestId = Guid.NewGuid().ToString(), Code = card, BaseAmount = amount, ReceiptAmount = amount, Currency = "RSD",
            ReceiptNumber = "1-15", CashierCode = "1", TerminalId = "1", TerminalName = "Kasa 1"
        };

        [Fact]
        public void CashBackIsCreditedPaidFromAndRevertedWithATokenThatIsRefreshed()
        {
            int port = Ports.Free();
            using (var service = new StandIns.Services.ProfitApp(port, "till", "secret"))
            {
                service.Balances["C-1"] = 0m;
                service.TokenSeconds = 0;
                var cfg = new ProfitAppConfiguration { PrimaryUrl = "http://127.0.0.1:" + port, TimeOutMillisec = 5000, UserName = "till", PassWord = "secret" };

                // A token that has run out is refreshed through auth/token/refresh.
                var token = new TokenWebGenerator().Create(cfg, new TokenWeb());
                Assert.False(string.IsNullOrEmpty(token.TokenBuffer));
                var api = new ProfitAppApi(cfg);

                var groups = new List<ProfitAppCashBackGroups> { new ProfitAppCashBackGroups { group_name = "A", amount = "500.00" } };
                var cashBack = api.ExecuteCashBack(Payment("C-1", "500.00"), token, groups);
                Assert.Equal(ProfitAppStatusType.Success, cashBack.ProfitAppStatus);
                Assert.Equal("50.00", cashBack.ProfitAppTransactionResponse.cashback);

                var groupsParameter = new ProfitAppPaymentGroupsParameter { base_amount = "30.00", cashback_groups = groups };
                Assert.Equal(ProfitAppStatusType.Completed, api.ExecutePayment(Payment("C-1", "30.00"), token, groupsParameter).ProfitAppStatus);

                var refused = api.ExecutePayment(Payment("C-1", "30.00"), token, groupsParameter);
                Assert.Equal(ProfitAppStatusType.ErrorService, refused.ProfitAppStatus);
                Assert.Contains("Insufficient balance.", refused.ErrorService);

                var revert = api.Cancel(new ProfitAppCancelParameter
                {
                    RequestId = Guid.NewGuid().ToString(), Transaction_id = long.Parse(cashBack.ProfitAppTransactionResponse.transaction_id),
                    Payment_Amount = "500.00", Currency = "RSD", CashbackBase = "500.00"
                }, token, groups);
                Assert.Equal(ProfitAppStatusType.Success, revert.ProfitAppStatus);
                Assert.Equal(-30m, service.Balances["C-1"]);
            }
        }

        [Fact]
        public void ServiceThatDoesNotAnswerIsATimeout()
        {
            var cfg = new ProfitAppConfiguration { PrimaryUrl = "http://127.0.0.1:" + Ports.Free(), TimeOutMillisec = 2000, UserName = "till", PassWord = "secret" };
            var result = new ProfitAppApi(cfg).ExecuteCashBack(Payment("C-1", "1.00"), new TokenWeb { TokenBuffer = "x" }, new List<ProfitAppCashBackGroups>());
            Assert.Equal(ProfitAppStatusType.Timeout, result.ProfitAppStatus);
        }
    }
}
