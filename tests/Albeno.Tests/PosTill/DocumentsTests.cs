using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>The additional buttons for documents, partners and free items in the main window (issue 33).</summary>
    [Collection("PosTill")]
    public class DocumentsTests
    {
        readonly TillFixture fixture;

        public DocumentsTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AFreeItemIsIssuedByItsBarcodeWithTheQuantityTheBarcodeStandsFor()
        {
            Window till = fixture.LogOn();
            till.Answer("TextDialog", "=2900000000015", "OnEnter");
            till.Press("buttonFreeTradeItems_Clicked");
            Assert.Empty(till.Unexpected());
            Assert.Empty(till.Thrown());
            var issued = fixture.Rows("pos_GratisArtikalIzdat").Last();
            Assert.Equal(1001, (int)issued[2]);
            Assert.Equal(2, (int)issued[3]);
        }
    }
}
