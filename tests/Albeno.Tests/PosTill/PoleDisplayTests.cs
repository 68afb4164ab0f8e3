using System.IO;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>The customer pole display of the Display setup variant (TmSrb's display on COM4, the PoleDisplay stand-in)
    /// when the cashier presses Cash (Master.buttonCash_Clicked).</summary>
    [Collection("PosTill")]
    public class PoleDisplayTests
    {
        readonly TillFixture fixture;

        public PoleDisplayTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void CashShowsTheItemCountAndTheWholeTotal()
        {
            using (var display = new StandIns.Devices.PoleDisplay(Path.Combine(Directory.GetCurrentDirectory(), "COM4")))
            {
                display.Start();
                Window till = fixture.LogOn(setup: "Display");
                till.Type("1001\n1002\n");
                till.Type("^X");
                // The company's language is English: its label on the first line, the count and the whole total on the second.
                Assert.True(fixture.Until(() => display.Lines[0].StartsWith("ITEMS")), string.Join("|", display.Lines));
                Assert.Equal(new[] { "ITEMS NUMBER  AMOUNT", "2" + "204.99".PadLeft(19) }, display.Lines);
                till.Type("300\n\n");
                TillFixture.Quiet(till.Unexpected());
            }
        }
    }
}
