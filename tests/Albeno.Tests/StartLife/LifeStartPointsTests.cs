using System;
using System.Globalization;
using System.Threading;
using Albeno.StartLife;
using Albeno.StartLife.Configurations;
using Albeno.StartLife.Enums;
using Albeno.StartLife.Formats;
using Albeno.StartLife.Manage;
using Albeno.StartLife.Members;
using Albeno.Tests.Support;
using Xunit;

namespace Albeno.Tests.StartLife
{
    public class LifeStartPointsTests
    {
        private class StoredKey : IApiKeyDataProvider
        {
            public string Key;
            public string Read() => Key;
            public void Write(string buffer) => Key = buffer;
        }

        private static LifeStartGetPointsRequest GetRequest(string card) => new LifeStartGetPointsRequest
        {
            requestid = new LifeStartRequestIdGuid().Generate(), chainid = 3, shopid = 10, shopname = "Demo", posno = 1,
            parameters = new ChildParameters { cardno = card }
        };

        private static LifeStartSetPointsRequest SetRequest(string card, decimal amount)
        {
            var formatter = new LifeStartDataFormatter();
            return new LifeStartSetPointsRequest
            {
                requestid = new LifeStartRequestIdGuid().Generate(), chainid = 3, shopid = 10, shopname = "Demo", posno = 1,
                parameters = new ChildParametersSet
                {
                    cardno = card, cashierid = "1", cashiername = "Demo", currency = "RSD", datetime = formatter.DateFormat(DateTime.Now),
                    billno = "1-15", billtotal = formatter.DecimalFormat(amount), totalamount = formatter.DecimalFormat(amount), roundamount = formatter.DecimalFormat(0m)
                }
            };
        }

        [Fact]
        public void PointsAreReadAndSetUnderSerbianCultureAndARefusedKeyIsFetchedAgainOnce()
        {
            int port = Ports.Free();
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("sr-Latn-RS");
            try
            {
                using (var service = new StandIns.Services.LifeStart(port, "till", "secret"))
                {
                    service.Points["4400"] = 100m;
                    var cfg = new LifeStartConfiguration("till", "secret", "http://127.0.0.1:" + port, 5000, 3);
                    var key = new StoredKey { Key = "stale" };

                    var read = new LifeStartGetPointsManagers(GetRequest("4400"), cfg, key).Results();
                    Assert.Equal(LifeStartStatusType.Ok, read.LifeStartStatus);
                    Assert.Equal(100m, read.Response.LifeAmount);
                    Assert.NotEqual("stale", key.Key);

                    var set = new LifeStartSetPointsManagers(SetRequest("4400", 12.5m), cfg, key).Results();
                    Assert.Equal(LifeStartStatusType.Ok, set.LifeStartStatus);
                    Assert.Equal(112.5m, service.Points["4400"]);
                    Assert.Equal(112.5m, set.Response.LifeAmount);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void WrongLoginLeavesTheRequestWithoutAKey()
        {
            int port = Ports.Free();
            using (new StandIns.Services.LifeStart(port, "till", "secret"))
            {
                var cfg = new LifeStartConfiguration("till", "wrong", "http://127.0.0.1:" + port, 5000, 3);
                var result = new LifeStartGetPointsManagers(GetRequest("4400"), cfg, new StoredKey()).Results();
                Assert.Equal(LifeStartStatusType.Error, result.LifeStartStatus);
                Assert.Equal("API KEY nije obezbedjen", result.Description);
            }
        }
    }
}
