using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Albeno.Pos;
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
        private static string Url(int port)
        {
            return "http://127.0.0.1:" + port + "/CardsServer/Service.asmx";
        }

        [Fact]
        public void CardAmountIsReservedConfirmedAndThenRefusedOverTheBalance()
        {
            int port = Ports.Free();
            var track = Guid.NewGuid();
            var card = new CardsServer.Card { Ptr = 7, Track = track, UserPtr = 3, UserName = "Ana Anic", Balance = 500m };
            using (var server = new CardsServer(port, new[] { card }))
            {
                var carder = new Carder(Url(port));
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

        /// <summary>
        /// The card payment dialog (Master's card payment shows it with the card Carder read) lets the
        /// card pay no more than what is left of its daily limit after what it paid earlier that day.
        /// </summary>
        [Fact]
        public void CardPaysNoMoreThanWhatIsLeftOfItsDailyLimit()
        {
            int port = Ports.Free();
            var track = Guid.NewGuid();
            var card = new CardsServer.Card { Ptr = 8, Track = track, UserName = "Ana Anic", Balance = 2000m, DailyLimit = 1000m };
            using (new CardsServer(port, new[] { card }))
            {
                var carder = new Carder(Url(port));
                Assert.Null(carder.Get(track, string.Empty, false, false, new Card()));
                Assert.Null(carder.Reserve(Guid.NewGuid(), 850m, 0m, 1));
                Assert.True(carder.Confirm());

                // The next bill, 500: the card is read again and the dialog accepted with Enter.
                Assert.Null(carder.Get(track, string.Empty, false, false, new Card()));
                var enter = new Timer { Interval = 200 };
                enter.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f is Albeno.Pos.UI.Forms.Card && f.Visible).ToList())
                        form.GetType().GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance)
                            .Invoke(form, new object[] { System.Windows.Forms.Message.Create(form.Handle, 0x100, IntPtr.Zero, IntPtr.Zero), Keys.Enter });
                };
                enter.Start();
                CardPaymentParameters split = Albeno.Pos.UI.Forms.Card.Show(null, carder.Card, 500m, 500m, false);
                enter.Stop();

                Assert.True(split.Proceed);
                Assert.Equal(150m, split.Limit);
                Assert.Equal(350m, split.Leftover);
            }
        }

        /// <summary>
        /// Before a card pays, Master asks the cards server which of the receipt's items the card's group
        /// may not buy (GetRestrictedItems, the item ids joined with commas); a server that does not answer
        /// gives message 165.
        /// </summary>
        [Fact]
        public void ItemsTheCardsGroupMayNotBuyAreFound()
        {
            int port = Ports.Free();
            var track = Guid.NewGuid();
            var card = new CardsServer.Card { Ptr = 9, Track = track, UserName = "Ana Anic", Balance = 500m, Group = 2 };
            var bans = new[] { new CardsServer.Ban { Group = 2, Item = 1002 }, new CardsServer.Ban { Group = 3, Item = 1001 } };
            var carder = new Carder(Url(port));
            using (new CardsServer(port, new[] { card }, null, bans))
            {
                Assert.Null(carder.Get(track, string.Empty, false, false, new Card()));
                Assert.Equal(0, carder.GetRestrictedItems(carder.Card.Track, carder.Card.AlterTrack, false, false, carder.Caller.Unit, carder.Caller.Lang,
                    "1001,1002", carder.Card.Ptr, 1, 1));
                Assert.Equal(new[] { 1002 }, carder.Card.RestrictedItems);
                Assert.Equal(9, carder.Card.Ptr);
            }
            Assert.Equal(165, carder.GetRestrictedItems(track, string.Empty, false, false, 0, 0, "1001", 9, 1, 1));
        }
    }
}
