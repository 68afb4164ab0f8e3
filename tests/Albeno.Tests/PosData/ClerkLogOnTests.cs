using Albeno.Pos;
using Xunit;

namespace Albeno.Tests.PosData
{
    [Collection("PosData")]
    public class ClerkLogOnTests
    {
        private readonly PosDatabase database;

        public ClerkLogOnTests(PosDatabase database)
        {
            this.database = database;
        }

        [Fact]
        public void ClerkLogsOnWithHerPasswordAndNotWithAnother()
        {
            var host = database.NewHost();

            Errors wrong = host.Logon("9999", 0);
            Assert.NotNull(wrong);
            Assert.Equal(1, wrong.Ptr);
            Assert.Null(host.User);

            Assert.Null(host.Logon("1111", 0));
            Assert.Equal("Petrovic Petar", host.User.Name);
        }
    }
}
