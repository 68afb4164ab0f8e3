using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The seed's weighed item 1004 (Sir gauda, 149.90 per kg) sold from a scale: on the Digi DS-980 of the setup variant
    /// Albeno.Pos.Digi980.setup (the Digi980Scale stand-in on COM7) Multiply on an empty entry takes its weight; on the CS300
    /// checkout scale of Albeno.Pos.Cs300.setup (the Cs300Scale stand-in on COM5) the item entered is weighed there. The line
    /// is the weight times the price, saved with the weight as its quantity, the price per kg and that value; a zero weight
    /// is refused and adds nothing.
    /// </summary>
    [Collection("PosTill")]
    public class ScaleTests
    {
        readonly TillFixture fixture;

        public ScaleTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        static string Total(Window till) => till.Read("receiptsMaster.Receipt.Total");

        /// <summary>The receipt's line of this item as saved.</summary>
        JToken Line(JArray header, int item) =>
            fixture.Rows("pos_DnevniRacunStavka").Single(l => (long)l[1] == (long)header[0] && (int)l[3] == item);

        [Fact]
        public void TheDigi980sWeightTimesThePriceIsTheLineAndAZeroWeightIsRefused()
        {
            using (var scale = new Digi980Scale(Path.Combine(Directory.GetCurrentDirectory(), "COM7")) { Weight = 1.25m })
            {
                scale.Start();
                Window till = fixture.LogOn(setup: "Digi980");
                Func<decimal> weighed = () => decimal.Parse(till.Read("scale._Weight"), CultureInfo.InvariantCulture);
                Assert.True(fixture.Until(() => weighed() == 1.25m), weighed().ToString());
                till.Type("*");
                Assert.Equal("1.250", till.Read("promptMaster.Count"));
                till.Type("1004\n");
                Assert.Equal("187.38", Total(till));

                // The scale at zero: Multiply is refused (message 81) and the entry keeps its count of one.
                scale.Weight = 0;
                Assert.True(fixture.Until(() => weighed() == -394m), weighed().ToString());
                till.Seen();
                till.Answer("Message", "Close");
                till.Type("*");
                Assert.Contains(till.Seen(), s => s.StartsWith("Message:"));
                Assert.Equal("1", till.Read("promptMaster.Count"));
                Assert.Equal("1", till.Read("receiptsMaster.Receipt.Items.Count"));
                Assert.Equal("187.38", Total(till));
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());

                var line = Line(fixture.PayCash(till, "187.38"), 1004);
                Assert.Equal(1.25m, (decimal)line[6]);
                Assert.Equal(149.90m, (decimal)line[7]);
                Assert.Equal(187.38m, (decimal)line[13]);
            }
        }

        [Fact]
        public void TheCs300WeighsTheWeighedItemOnlyAndAZeroWeightIsRefused()
        {
            // The stand-in is up before the till starts: Master.Start opens the checkout scale's port.
            using (var scale = new Cs300Scale(Path.Combine(Directory.GetCurrentDirectory(), "COM5")) { Weight = 1.235m })
            {
                scale.Start();
                Window till = fixture.LogOn(setup: "Cs300");
                // 1004 sold with the scale's weight, 1001 (not weighed) with its count of one: 185.13 + 65.00.
                till.Type("1004\n1001\n");
                Assert.Equal("250.13", Total(till));

                // The scale answers a zero weight (error 30, ZeroMeasurement): the retry is declined and nothing is added.
                scale.Weight = 0;
                till.Seen();
                till.Answer("Permit", "buttonCancel_Clicked");
                till.Type("1004\n");
                Assert.Contains(till.Seen(), s => s.StartsWith("Permit:"));
                Assert.Equal("2", till.Read("receiptsMaster.Receipt.Items.Count"));
                Assert.Equal("250.13", Total(till));
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());

                var header = fixture.PayCash(till, "250.13");
                var line = Line(header, 1004);
                Assert.Equal(1.235m, (decimal)line[6]);
                Assert.Equal(149.90m, (decimal)line[7]);
                Assert.Equal(185.13m, (decimal)line[13]);
                Assert.Equal(1m, (decimal)Line(header, 1001)[6]);
            }
        }
    }
}
