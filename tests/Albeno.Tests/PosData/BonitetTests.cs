using Albeno.Tests.Support;
using StandIns.Services;
using WebServiceBonitet;
using Xunit;

namespace Albeno.Tests.PosData
{
    [Collection("PosData")]
    public class BonitetTests
    {
        [Fact]
        public void PartnersStandingComesFromTheBonitetService()
        {
            int port = Ports.Free();
            using (new Bonitet(port, new[] { new Bonitet.Partner { Ptr = 12, Limit = 10000m, Days = 30 } }))
            {
                string url = string.Format(WebServiseConstants.WposUrl, "127.0.0.1:" + port);

                TicketsV3 known = new TicketsV3Results(new WebServiceWposInvokeWrapper(new TicketV3ParameterGenerator("1", "12", url)).ResultBuffer()).GetTicketsV3();
                Assert.Null(known.Error);
                Assert.Equal(10000m, known.Ticket.Limit);
                Assert.Equal(10000m, known.Ticket.Credit);
                Assert.False(known.Ticket.Block);

                TicketsV3 unknown = new TicketsV3Results(new WebServiceWposInvokeWrapper(new TicketV3ParameterGenerator("1", "13", url)).ResultBuffer()).GetTicketsV3();
                Assert.NotNull(unknown.Error);
                Assert.Null(unknown.Ticket);
            }
        }
    }
}
