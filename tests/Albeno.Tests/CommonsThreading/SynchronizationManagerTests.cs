using System;
using System.Diagnostics;
using System.Threading;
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
        public void SetFromAnotherThreadReleasesWaitThenAndNotBefore()
        {
            var manager = new SynchronizationManager(false);
            var watch = Stopwatch.StartNew();
            var setter = Task.Run(() => { Thread.Sleep(300); manager.Set(); });
            manager.Wait(5000);
            Assert.InRange(watch.ElapsedMilliseconds, 280, 4000);
            setter.Wait();
        }

        [Fact]
        public void ErrorThrownFromAnotherThreadReachesTheWaiterInsideSynchronizationManagerException()
        {
            // As 004's commands pass a bad answer of the terminal to the thread that waits for it.
            var manager = new SynchronizationManager(false);
            var error = new InvalidOperationException("no answer");
            var thrower = Task.Run(() => { Thread.Sleep(100); manager.Throw(error); });
            var caught = Assert.Throws<SynchronizationManagerException>(() => manager.Wait(5000));
            Assert.Same(error, caught.InnerException);
            thrower.Wait();
        }
    }
}
