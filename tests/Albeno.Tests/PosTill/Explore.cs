using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    [Collection("PosTill")]
    public class Explore
    {
        readonly TillFixture fixture;
        public Explore(TillFixture fixture) { this.fixture = fixture; }

        void Cash(Window till) { till.Type("1001\n"); till.Press("buttonCash_Clicked"); till.Type("100\n\n"); }
        string Dump(Window till) => "SEEN\n" + string.Join("\n", till.Seen()) + "\nUNEXPECTED\n" + string.Join("\n", till.Unexpected()) + "\nTHROWN\n" + string.Join("\n", till.Thrown());

        [Fact]
        public void Invoice()
        {
            Window till = fixture.LogOn();
            Cash(till);
            till.Type("1001\n");
            till.Answer("Permit", "buttonSpecial_Clicked");
            till.Answer("TextBoxInputLetterNumeric", "=MARKO MARKOVIC", "OnEnter");
            till.Answer("PartnersDays", "OnEnter");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Press("buttonInvoice_Clicked");
            fixture.Until(() => false);
            Assert.True(false, Dump(till));
        }

        [Fact]
        public void Partner()
        {
            Window till = fixture.LogOn();
            Cash(till);
            string dep = "";
            till.Type("1001\n");
            till.Answer("Partners", "=GRAD", "OnEnter", "buttonOk_Clicked");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Press("buttonPartner_Clicked");
            fixture.Until(() => false);
            Assert.True(false, dep + Dump(till) + "\nFIN " + fixture.Rows("pos_DnevniRacunFinTransakcija").ToString());
        }
    }
}
