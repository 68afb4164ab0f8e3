using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The senior (pensioner) card as the buyer of a cash-account bill (the additional button 579, Permit's OK captioned 947: the card), its
    /// status read on the senior card stand-in at the seed's static items 8501-8505 and its token (static item table 8504).
    /// </summary>
    [Collection("PosTill")]
    public class SeniorCardTests
    {
        readonly TillFixture fixture;

        public SeniorCardTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ACancelledCardsStatusIsShownAndAnActiveCardIsTheBillsBuyer()
        {
            // A last static table row of another group (8562, the SuperCard slip's text) is no part of the token.
            JArray Rows(JObject tables) => (JArray)TillFixture.Table(tables, "pos_StaticneStavkeTabela")["rows"];
            fixture.ChangeData(false, tables => Rows(tables).Add(new JArray(8562, "Hvala")));
            try
            {
                using (var service = new StandIns.Services.SeniorCard(8098, "demo-senior-token"))
                {
                    service.Cards["54321"] = 2;
                    service.Cards["12345"] = 1;
                    Window till = fixture.LogOn();
                    till.Type("1001\n");
                    int printed = fixture.Printer.Text.Length;
                    foreach (string card in new[] { "54321", "12345" })
                    {
                        // The choice's button captioned as the retiree card (947).
                        till.Answer("Permit", "#947");
                        till.Answer("TextDialog", "=" + card, "OnEnter");
                        if (card == "54321") till.Answer("MessageAlert", "Close");
                        MainWindowJobsTests.Additional(till, 579);
                    }
                    string[] seen = till.Seen();
                    Assert.Single(seen, s => s.StartsWith("MessageAlert:") && s.Contains("Kartica je Ugašena."));
                    fixture.PayCash(till, "100");
                    Assert.Contains("ИД купца:" + "13:12345".PadLeft(31), fixture.Printer.Text.Substring(printed));
                }
            }
            finally
            {
                fixture.ChangeData(false, tables => Rows(tables).Last().Remove());
            }
        }
    }
}
