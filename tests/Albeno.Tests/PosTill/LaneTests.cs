using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MITAVEL;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// A self-checkout lane's session at the till of the Sco setup variant: the lane stand-in (NcrLane) talks to the
    /// till's lane listener (022 ScoListener on the setup's PortScoMain), and Master.processNCR answers each message.
    /// </summary>
    [Collection("PosTill")]
    public class LaneTests
    {
        readonly TillFixture fixture;

        public LaneTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        static string Message(string name, string fields = "") =>
            "<message name=\"" + name + "\" msgid=\"B1\"><fields>" + fields + "</fields></message>";

        static string Field(string name, object value) => "<field name=\"" + name + "\">" + value + "</field>";

        /// <summary>The till's replies up to and with the one named last (20 s at most).</summary>
        static List<NcrXmlParser> Replies(NcrLane lane, string last)
        {
            var replies = new List<NcrXmlParser>();
            var reading = Task.Run(() =>
            {
                string xml;
                while ((xml = lane.Receive()) != null)
                {
                    var reply = new NcrXmlParser(xml);
                    replies.Add(reply);
                    if (reply.isMessage(last)) return;
                }
            });
            Assert.True(reading.Wait(20000), "no " + last + " after " + string.Join(", ", replies.Select(r => r.MessageName())));
            return replies;
        }

        [Fact]
        public void ALaneSignsOnSellsTwoItemsIsRefusedAnUnknownCodeAndAChangedCardAmountTakesALoyaltyCardAndCashAndTheReceiptIsSaved()
        {
            Window till = fixture.LogOff(setup: "Sco");
            NcrLane lane = null;
            for (int i = 0; lane == null; i++)
            {
                try { lane = new NcrLane("127.0.0.1", 5160, false); }
                catch (SocketException) when (i < 50) { Thread.Sleep(200); }
            }
            using (lane)
            {
                lane.Send(Message("Initialize"));
                Assert.Equal("LN101", Replies(lane, "InitializationComplete").Last().GetFieldData("LaneNumber", ""));

                lane.Send(Message("SignOn", Field("Password", "1111")));
                Replies(lane, "SignOn");
                Assert.Equal("1", till.Read("Ptr"));

                lane.Send(Message("Item", Field("UPC", "8600000000017")));
                var first = Replies(lane, "Totals");
                Assert.Equal(new[] { "StartTransaction", "ItemSold", "Totals" }, first.Select(r => r.MessageName()));
                Assert.Equal("6500", first[1].GetFieldData("Price", ""));

                // A code that is no item and no loyalty card (sp_posProveriBrojKarticeLoyaltySCO looks it up) is refused, and
                // a known card signs in on the lane.
                lane.Send(Message("Item", Field("UPC", "8600000000994")));
                Assert.Equal("8600000000994", Replies(lane, "ItemException").Last().GetFieldData("UPC", ""));
                lane.Send(Message("Item", Field("UPC", "1000001")));
                Assert.Equal(new[] { "LoyaltyCard", "Totals" }, Replies(lane, "Totals").Select(r => r.MessageName()));

                lane.Send(Message("Item", Field("UPC", "8600000000024")));
                var totals = Replies(lane, "Totals").Last();
                Assert.Equal("20499", totals.GetFieldData("TotalAmount", ""));
                Assert.Equal("2", totals.GetFieldData("ItemCount", ""));

                lane.Send(Message("EnterTenderMode"));
                string due = Replies(lane, "Totals").Last().GetFieldData("BalanceDue", "");

                // A card tendered for another amount than the last totals is refused, and the totals go out again.
                lane.Send(Message("Tender", Field("TenderType", "Credit") + Field("Amount", int.Parse(due) - 100)));
                Assert.Contains("IZNOS ZA PLACANJE JE PROMENJEN", Replies(lane, "TenderException").Last().GetXML());
                Assert.Equal(due, Replies(lane, "Totals").Last().GetFieldData("BalanceDue", ""));

                lane.Send(Message("Tender", Field("TenderType", "Cash") + Field("Amount", due)));
                var end = Replies(lane, "EndTransaction");
                Assert.Contains(end, r => r.isMessage("TenderAccepted") && r.GetFieldData("Amount", "") == due);
                Assert.Equal("0", end.Last(r => r.isMessage("Totals")).GetFieldData("BalanceDue", ""));
            }
            Assert.True(fixture.Until(() => till.Read("receiptsMaster.Receipt.Items.Count") == "0"));
            Assert.Equal(204.99m, (decimal)fixture.Rows("pos_DnevniRacunZaglavlje").Last()[7]);
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
        }
    }
}
