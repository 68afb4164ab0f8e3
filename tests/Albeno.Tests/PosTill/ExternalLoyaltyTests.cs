using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The external loyalty card read by its additional button (buttonExternalLoyalty_Clicked) is the receipt's, and the
    /// receipt's additional data saved with it (sp_posInsertDnevniRacunDodatniPodatak @BrojKartice_EksterniLoyalty).
    /// </summary>
    [Collection("PosTill")]
    public class ExternalLoyaltyTests
    {
        readonly TillFixture fixture;

        public ExternalLoyaltyTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheCardReadIsSavedWithTheReceipt()
        {
            Window till = fixture.LogOn();
            till.Type("1001\n");
            till.Answer("CardDialog", "=70012345", "OnEnter");
            till.Press("buttonExternalLoyalty_Clicked");
            Assert.Equal("70012345", till.Read("receiptsMaster.Receipt.ExternalLoyaltyIdentifier"));

            fixture.PayCash(till, "65");
            // The saved receipt's additional data (receipt id, external card) and the next receipt without the card.
            var saved = fixture.Rows("pos_DnevniRacunDodatniPodatak").Last();
            Assert.Equal((long)fixture.Rows("pos_DnevniRacunZaglavlje").Last()[0], (long)saved[1]);
            Assert.Equal("70012345", (string)saved[2]);
            Assert.Equal("", till.Read("receiptsMaster.Receipt.ExternalLoyaltyIdentifier"));
        }
    }
}
