using System.Threading.Tasks;
using Albeno.Commons.Threading;
using Xunit;

namespace Albeno.Tests.CommonsThreading
{
    public class SynchronizationManagerTests
    {
        [Fact]
        public void WaitTimesOutWithoutSet()
        {
            var manager = new SynchronizationManager(false);
            Assert.Throws<SynchronizationManagerTimeoutException>(() => manager.Wait(200));
        }

        [Fact]
        public async Task SetFromAnotherThreadReleasesWait()
        {
            var manager = new SynchronizationManager(false);
            var setter = Task.Run(async () => { await Task.Delay(100); manager.Set(); });
            manager.Wait(5000);
            await setter;
        }
    }
}
