using System;
using Albeno.Pos.CardsServer;
using Albeno.Pos.Hosts;
using Albeno.Tests.Support;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosData
{
    [Collection("PosData")]
    public class CarderTests
    {
        [Fact]
        public void CardAmountIsReservedConfirmedAndThenRefusedOverTheBalance()
        {
            int port = Ports.Free();
            var track = Guid.NewGuid();
            var card = new CardsServer.Card { Ptr = 7, Track = track, UserPtr = 3, UserName = "Ana Anic", Balance = 500m };
            using (var server = new CardsServer(port, new[] { card }))
            {
                var carder = new Carder("http://127.0.0.1:" + port + "/CardsServer/Service.asmx");
                var holder = new Card();
                Assert.Null(carder.Get(track, string.Empty, false, false, holder));
                Assert.Equal("Ana Anic", holder.User.Name);

                Assert.Null(carder.Reserve(Guid.NewGuid(), 300m, 0m, 1));
                Assert.True(carder.Confirm());
                Assert.Equal(200m, server.Cards[0].Balance);

                Assert.NotNull(carder.Reserve(Guid.NewGuid(), 300m, 0m, 2));
                Assert.Null(carder.currentReservation);
                Assert.False(carder.Confirm());
            }
        }
    }
}
