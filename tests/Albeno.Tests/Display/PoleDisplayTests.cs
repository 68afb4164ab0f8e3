using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Albeno.Displays.Ocd.Client;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.Display
{
    public class PoleDisplayTests
    {
        [Fact]
        public void ClearsAndShowsTwoLines()
        {
            string link = Path.Combine(Path.GetTempPath(), "pole" + Guid.NewGuid().ToString("N"));
            using (var pole = new PoleDisplay(link))
            {
                pole.Start();
                // DisplayFactory registers its messages once per process, so this is the only Create.
                IDisplay display = new DisplayFactory().Create(new DisplayConfiguration { PortName = link, BaudRate = 9600 });

                display.ShowLine(1, "Stari racun");
                display.ShowLine(2, "Ukupno 99.00");
                display.Clear();
                display.ShowLine(1, "Čokolada 1.20");
                WaitFor(() => pole.Lines[0] == "Cokolada 1.20".PadRight(20));
                Assert.Equal(new string(' ', 20), pole.Lines[1]);

                display.ShowLine(2, "Ukupno 1.20");
                WaitFor(() => pole.Lines[1] == "Ukupno 1.20".PadRight(20));
                Assert.Equal("Cokolada 1.20".PadRight(20), pole.Lines[0]);
            }
        }

        static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 5000) Thread.Sleep(20);
            Assert.True(condition());
        }
    }
}
