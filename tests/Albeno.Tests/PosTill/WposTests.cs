using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// A wholesale document taken over at the till of the Wpos setup variant (Master.buttonWpos_Clicked): the document
    /// found by its number in the back office (sp_wposGetDokumentMpUVp), booked as the shop's document and sold.
    /// </summary>
    [Collection("PosTill")]
    public class WposTests
    {
        readonly TillFixture fixture;

        public WposTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AWholesaleDocumentIsLoadedByItsNumberSoldAndThenClosed()
        {
            Window till = fixture.LogOn(setup: "Wpos");
            // The number typed and confirmed, the document shown and confirmed, then paid in cash.
            till.Answer("Wpos", "=21", "OnEnter", "OnEnter");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("Paids", "=270", "OnEnter", "buttonOk_Clicked");
            till.Press("buttonWpos_Clicked");
            TillFixture.Quiet(till.Unexpected());
            Assert.Equal(269.99m, (decimal)fixture.Rows("pos_DnevniRacunZaglavlje").Last()[7]);

            // The document was closed in the back office: it is not found again.
            till.Answer("Wpos", "=21", "OnEnter", "buttonEnd_Clicked");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("Message", "Close");
            till.Press("buttonWpos_Clicked");
            Assert.Contains(till.Seen(), s => s.StartsWith("Message:"));
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
        }
    }
}
