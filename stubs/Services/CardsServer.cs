// Stand-in for the cards server (the SOAP service at the setup's InternalCards.ServerUrl that the
// till's Carder calls through Albeno.Pos.CardsServer.Service), not part of the product. It keeps its
// own tables in memory: cards (by track GUID or alternative track, with holder, balance, expiry and a
// blocked flag) and reservations. Get and GetCardStatusActivate find a card, Reserve holds an amount
// against the balance left after the open reservations, Confirm books a held amount, Cancel drops
// it, Insert tops a card up, ActivateCard unblocks it. Errors carry the ids Carder maps to its
// messages: 1 unknown card, 2 expired, 3 blocked, 4 refused (no such reservation, not enough money).
// Start: StandIns.Services.exe CardsServer [port] [cards.json]   (port 7120 by default; the cards
// file is a JSON array of {Ptr, Track, AlterTrack, UserPtr, UserName, Balance, ValidTo, Blocked}).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace StandIns.Services
{
    public class CardsServer : HttpListenerService
    {
        const string Ns = "http://cards.example/albeno.pos.cards.server/";
        static readonly XNamespace X = Ns;

        public class Card
        {
            public int Ptr;
            public Guid Track;
            public string AlterTrack;
            public int UserPtr;
            public string UserName;
            public decimal Balance;
            public DateTime ValidTo = DateTime.MaxValue;
            public bool Blocked;
        }

        public class Reservation
        {
            public int Ptr;
            public int CardId;
            public Guid TransactionId;
            public decimal Amount;
            public DateTime Until;
            public bool Confirmed;
        }

        readonly List<Card> cards;
        readonly List<Reservation> reservations = new List<Reservation>();

        public CardsServer(int port, IEnumerable<Card> cards) : base(port)
        {
            this.cards = cards.ToList();
            Start();
        }

        public IList<Card> Cards { get { return cards; } }

        public IList<Reservation> Reservations { get { return reservations; } }

        public static int Run(string[] args)
        {
            var cards = args.Length > 1 ? JsonConvert.DeserializeObject<List<Card>>(File.ReadAllText(args[1])) : new List<Card>();
            return Host(new CardsServer(args.Length > 0 ? int.Parse(args[0]) : 7120, cards), "Cards server");
        }

        protected override void Answer(HttpListenerContext context)
        {
            if (context.Request.HttpMethod == "GET")
            {
                Reply(context, 200, "text/plain", "cards server stand-in");
                return;
            }
            XElement call = XDocument.Load(context.Request.InputStream).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
            string operation = call.Name.LocalName;
            XElement result;
            switch (operation)
            {
                case "Get":
                case "GetCardStatusActivate":
                    result = CardElement(operation + "Result", Find(Text(call, "card"), Text(call, "alter")));
                    break;
                case "Reserve":
                    result = Reserve(Child(call, "reservation"), long.Parse(Text(call, "receipt")));
                    break;
                case "Confirm":
                    result = Close(Child(call, "reservation"), "ConfirmResult", true);
                    break;
                case "Cancel":
                    result = Close(Child(call, "reservation"), "CancelResult", false);
                    break;
                case "Insert":
                    result = Insert(int.Parse(Text(call, "card")), Number(Text(call, "insert")));
                    break;
                case "ActivateCard":
                    result = Activate(int.Parse(Text(call, "fk_st_565")));
                    break;
                case "GetRestrictedItems":
                    result = new XElement(X + "card", Child(call, "card") == null ? null : Child(call, "card").Elements());
                    break;
                case "GetErrorDataSet":
                    result = new XElement(X + "GetErrorDataSetResult", new XElement(X + "Id", 0), new XElement(X + "ErrorState", "None"));
                    break;
                default:
                    Reply(context, 500, "text/xml", Envelope(new XElement(XName.Get("Fault", "http://schemas.xmlsoap.org/soap/envelope/"),
                        new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Unknown operation " + operation))));
                    return;
            }
            Reply(context, 200, "text/xml", Envelope(new XElement(X + (operation + "Response"), result)));
        }

        static string Envelope(XElement body)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            return new XDocument(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", body))).ToString();
        }

        static XElement Child(XElement parent, string name)
        {
            return parent.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        static string Text(XElement parent, string name)
        {
            XElement e = Child(parent, name);
            return e == null ? null : e.Value;
        }

        static decimal Number(string text)
        {
            return decimal.Parse(text, CultureInfo.InvariantCulture);
        }

        static XElement Error(int id, string message)
        {
            return new XElement(X + "Error", new XElement(X + "Id", id), new XElement(X + "Message", message), new XElement(X + "ErrorState", "None"));
        }

        Card Find(string track, string alter)
        {
            Guid guid;
            if (track != null && Guid.TryParse(track, out guid) && guid != Guid.Empty)
                return cards.FirstOrDefault(c => c.Track == guid);
            return string.IsNullOrEmpty(alter) ? null : cards.FirstOrDefault(c => string.Equals(c.AlterTrack, alter, StringComparison.OrdinalIgnoreCase));
        }

        // What the card has left: its balance less the open reservations that have not lapsed.
        decimal Available(Card card)
        {
            return card.Balance - reservations.Where(r => r.CardId == card.Ptr && !r.Confirmed && r.Until > DateTime.Now).Sum(r => r.Amount);
        }

        XElement CardElement(string name, Card card)
        {
            if (card == null)
                return new XElement(X + name, Error(1, "Unknown card"));
            var element = new XElement(X + name,
                new XElement(X + "Ptr", card.Ptr),
                new XElement(X + "Track", card.Track),
                new XElement(X + "AlterTrack", card.AlterTrack ?? string.Empty),
                new XElement(X + "User", new XElement(X + "Ptr", card.UserPtr), new XElement(X + "Name", card.UserName ?? string.Empty)));
            if (card.ValidTo < DateTime.Now)
                element.Add(Error(2, "Card expired"));
            else if (card.Blocked)
                element.Add(Error(3, "Card blocked"));
            return element;
        }

        XElement Reserve(XElement request, long receipt)
        {
            var result = new XElement(X + "ReserveResult");
            foreach (var name in new[] { "CardId", "TransactionId", "ValidMinutes", "Amount", "PersonalAmount" })
                result.Add(new XElement(X + name, Text(request, name)));
            Card card = cards.FirstOrDefault(c => c.Ptr == int.Parse(Text(request, "CardId")));
            decimal amount = Number(Text(request, "Amount"));
            if (card == null) { result.Add(Error(1, "Unknown card")); return result; }
            if (card.ValidTo < DateTime.Now) { result.Add(Error(2, "Card expired")); return result; }
            if (card.Blocked) { result.Add(Error(3, "Card blocked")); return result; }
            if (amount <= 0 || amount > Available(card)) { result.Add(Error(4, "Not enough money on the card for receipt " + receipt)); return result; }

            var reservation = new Reservation
            {
                Ptr = reservations.Count + 1,
                CardId = card.Ptr,
                TransactionId = Guid.Parse(Text(request, "TransactionId")),
                Amount = amount,
                Until = DateTime.Now.AddMinutes(Math.Max(1, int.Parse(Text(request, "ValidMinutes") ?? "0")))
            };
            reservations.Add(reservation);
            result.AddFirst(new XElement(X + "Ptr", reservation.Ptr));
            return result;
        }

        // Confirm books the held amount; Cancel drops the hold. Either answers no element when done.
        XElement Close(XElement request, string name, bool confirm)
        {
            Reservation reservation = request == null ? null : reservations.FirstOrDefault(r => r.Ptr == int.Parse(Text(request, "Ptr") ?? "0") && !r.Confirmed);
            if (reservation == null || (confirm && reservation.Until <= DateTime.Now))
                return new XElement(X + name, Error(4, "No open reservation"));
            if (confirm)
            {
                reservation.Confirmed = true;
                cards.First(c => c.Ptr == reservation.CardId).Balance -= reservation.Amount;
            }
            else
                reservations.Remove(reservation);
            return null;
        }

        XElement Insert(int cardPtr, decimal amount)
        {
            Card card = cards.FirstOrDefault(c => c.Ptr == cardPtr);
            int code = card == null ? 1 : card.Blocked ? 3 : amount <= 0 ? 4 : 0;
            if (code == 0)
                card.Balance += amount;
            return new XElement(X + "InsertResult", code);
        }

        XElement Activate(int cardPtr)
        {
            Card card = cards.FirstOrDefault(c => c.Ptr == cardPtr);
            if (card != null)
                card.Blocked = false;
            return new XElement(X + "ActivateCardResult", card == null ? 1 : 0);
        }
    }
}
