using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>The cashier's log-on in the main window (Master.passwordStart_EditsEnter), the password typed on the keyboard.</summary>
    [Collection("PosTill")]
    public class LogOnTests
    {
        readonly TillFixture fixture;

        public LogOnTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndTheClerksOwnLogsOn()
        {
            Window till = fixture.LogOff();
            till.Answer("Message", "Close");
            till.Type("9999\n");
            Assert.Contains(till.Seen(), s => s.StartsWith("Message:"));
            Assert.Equal("0", till.Read("Ptr"));

            // The wrong password stays in the input until the cashier deletes it.
            till.Type("\b1111\n");
            TillFixture.Quiet(till.Unexpected());
            Assert.Equal("1", till.Read("Ptr"));
            Assert.Equal("Petrovic Petar", till.Read("host.User.Name"));
            TillFixture.Quiet(till.Thrown());
        }
    }
}
