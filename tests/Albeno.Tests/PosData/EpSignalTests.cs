using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.Support;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosData
{
    [Collection("PosData")]
    public class EpSignalTests
    {
        private readonly PosDatabase database;

        public EpSignalTests(PosDatabase database)
        {
            this.database = database;
        }

        [Fact]
        public void AdvanceItemsComeThroughTheEpSignalAgent()
        {
            int port = Ports.Free();
            using (new EpSignalAgent(port, 1433))
            {
                var server = new WebService(database.NewHost(), "127.0.0.1:" + port, 1);
                var items = new AdvanceItemCollection();

                Assert.Null(server.AdvanceItems(items, 1, 4, 55));
                Assert.Equal(2, items.Count);
                Assert.Equal("Mleko", items[1].Naziv);
                Assert.Equal(110m, items[1].Cena);

                Assert.Equal(70, server.AdvanceItems(items, 1, 4, 56).Ptr);
            }
        }
    }
}
