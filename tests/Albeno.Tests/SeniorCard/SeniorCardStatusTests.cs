using Albeno.SeniorCardAPI;
using Albeno.SeniorCardAPI.Configurations;
using Albeno.SeniorCardAPI.Members;
using Albeno.Tests.Support;
using Xunit;

namespace Albeno.Tests.SeniorCard
{
    public class SeniorCardStatusTests
    {
        private static SeniorCardResponseResult Check(int port, string token, string card)
        {
            var cfg = new SeniorConfiguration("http://127.0.0.1:" + port, 5000, "api/benefitCard", token);
            return new SeniorCardCommand(new SeniorCardGetStatus(cfg, card)).Execute();
        }

        [Fact]
        public void ActiveCardIsOkAndOthersAreRefusedWithTheirReason()
        {
            int port = Ports.Free();
            using (var service = new StandIns.Services.SeniorCard(port, "t0ken"))
            {
                service.Cards["1001"] = 1;
                service.Cards["1002"] = 2;

                Assert.Equal(SeniorCardResponseStatus.Ok, Check(port, "t0ken", "1001").Status);

                var cancelled = Check(port, "t0ken", "1002");
                Assert.Equal(SeniorCardResponseStatus.Error, cancelled.Status);
                Assert.Equal("Kartica je Ugašena.", cancelled.Error);

                var unknown = Check(port, "t0ken", "9999");
                Assert.Equal(SeniorCardResponseStatus.Error, unknown.Status);
                Assert.Equal("Broj kartica ne postoji.", unknown.Error);

                Assert.Equal("Nemate ovlašćenje za korišćenje servisa za proveru penzionerskih kartica", Check(port, "wrong", "1001").Error);
            }
        }
    }
}
