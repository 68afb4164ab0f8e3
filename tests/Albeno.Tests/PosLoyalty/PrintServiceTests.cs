using System.Linq;
using System.Threading;
using Albeno.Pos.Hosts;
using Albeno.Tests.Support;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    public class PrintServiceTests
    {
        [Fact]
        public void DocumentAndReceiptHeaderAreHandedToThePrintService()
        {
            int port = Ports.Free();
            using (var service = new PrintService(port))
            {
                // Draft, organisational unit, partner, POS number: the partner cash-invoice values.
                Assert.True(PrinterServer.TaskPrinter("127.0.0.1", new long[] { 5000000001L, 12, 4711, 1 }, 3, port));
                Assert.True(PrinterServer.TaskV3Header("127.0.0.1", 5000000002L, 3, port));
                SpinWait.SpinUntil(() => service.Jobs.Count == 2, 2000);
                Assert.Equal(new[] { "Printer [5000000001,12,4711,1] user 3", "V3Header [5000000002] user 3" }, service.Jobs.Select(j => j.ToString()));
            }
            // No service: the job is reported as not printed.
            Assert.False(PrinterServer.TaskV3Header("127.0.0.1", 1, 3, port));
        }
    }
}
