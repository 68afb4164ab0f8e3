// Stand-in for the cards server (the SOAP service at the setup's InternalCards.ServerUrl that the
// till's Carder calls through Albeno.Pos.CardsServer.Service), not part of the product. It keeps its
// own tables in memory: cards (by track GUID or alternative track, with holder, owner, balance and its
// personal part, expiry, blocked flag, credit type, limits, turnover, turnover discounts, locked
// sectors, loyalty discounts and card group), owners, item bans per card group, and reservations.
// Get and GetCardStatusActivate find a card and answer what the till reads of it: the available
// amount (balance less the open reservations) and its personal part, the turnover, the day's
// turnover (what was confirmed today), the sector lock of the caller's sector, the holder's birthday
// or patron saint's day when it is today. Reserve holds an amount against what is available, within
// the transaction limit and what is left of the daily limit; Confirm books a held amount (and the
// turnover the till sends), Cancel drops it, Insert and GetErrorDataSet's sp_posInternaKarticaTransakcijaUplate
// top a card up, ActivateCard unblocks the card bought by the holder's purchase (fk_st_201, its id),
// GetRestrictedItems answers which of the asked items (@parametar) the group of the card
// (@Fk_InternaKartica) may not buy. Errors carry the ids Carder maps to its messages: 1 unknown card,
// 2 expired, 3 blocked, 4 refused (no such reservation, not enough money, over a limit).
// Start: StandIns.Services.exe CardsServer [port] [cards.json]   (port 7120 by default; the cards
// file is a JSON array of cards, or an object {Cards, Owners, Bans}; a card is {Ptr, Track, AlterTrack,
// UserPtr, UserName, Balance, ValidTo, Blocked, OwnerId, Group, IsPaymentCard, CreditTypeId,
// PersonalBalance, Turnover, DailyLimit, TransactionLimit, TurnoverLimit, DiscountType, Pooler,
// AllowedAdditionalPayments, PoolOffs [{Pool, Off}], LockedSectors, LoyaltyCardDiscounts
// [{DiscountType, PtrDiscount}], Fk_St_201, Fk_Id, BirthDate, SlavaDate, DisplayedMessage}, an owner
// {Id, Name, TaxCode, Blocked}, a ban {Group, Item}).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
            public int OwnerId;
            // The card group whose item bans apply (Bans).
            public int Group;
            public bool IsPaymentCard = true;
            public int CreditTypeId;
            // The part of Balance that is the holder's own money (credit type 3671).
            public decimal PersonalBalance;
            public decimal Turnover;
            // decimal.MaxValue: no limit (as the till prints it).
            public decimal DailyLimit = decimal.MaxValue;
            public decimal TransactionLimit = decimal.MaxValue;
            public decimal TurnoverLimit = decimal.MaxValue;
            public int DiscountType;
            public string Pooler = "Bigs";
            public bool AllowedAdditionalPayments = true;
            public List<PoolOff> PoolOffs = new List<PoolOff>();
            public List<int> LockedSectors = new List<int>();
            public List<LoyaltyCardDiscount> LoyaltyCardDiscounts = new List<LoyaltyCardDiscount>();
            // The holder's purchase that activates the card (partner, purchase id).
            public int Fk_St_201;
            public int Fk_Id;
            public DateTime? BirthDate;
            public DateTime? SlavaDate;
            public string DisplayedMessage;
        }

        public class PoolOff
        {
            public decimal Pool;
            public decimal Off;
        }

        public class LoyaltyCardDiscount
        {
            public int DiscountType;
            public int PtrDiscount;
        }

        public class Owner
        {
            public int Id;
            public string Name;
            public string TaxCode;
            public bool Blocked;
        }

        public class Ban
        {
            public int Group;
            public int Item;
        }

        public class Reservation
        {
            public int Ptr;
            public int CardId;
            public Guid TransactionId;
            public decimal Amount;
            public decimal PersonalAmount;
            public DateTime Until;
            public bool Confirmed;
            public DateTime ConfirmedAt;
        }

        readonly List<Card> cards;
        readonly List<Owner> owners;
        readonly List<Ban> bans;
        readonly List<Reservation> reservations = new List<Reservation>();

        public CardsServer(int port, IEnumerable<Card> cards, IEnumerable<Owner> owners = null, IEnumerable<Ban> bans = null) : base(port)
        {
            this.cards = cards.ToList();
            this.owners = (owners ?? new Owner[0]).ToList();
            this.bans = (bans ?? new Ban[0]).ToList();
            Start();
        }

        public IList<Card> Cards { get { return cards; } }

        public IList<Owner> Owners { get { return owners; } }

        public IList<Ban> Bans { get { return bans; } }

        public IList<Reservation> Reservations { get { return reservations; } }

        public static int Run(string[] args)
        {
            var file = args.Length > 1 ? JToken.Parse(File.ReadAllText(args[1])) : new JArray();
            var cards = (file is JArray ? file : file["Cards"] ?? new JArray()).ToObject<List<Card>>();
            var owners = file is JObject && file["Owners"] != null ? file["Owners"].ToObject<List<Owner>>() : null;
            var bans = file is JObject && file["Bans"] != null ? file["Bans"].ToObject<List<Ban>>() : null;
            return Host(new CardsServer(args.Length > 0 ? int.Parse(args[0]) : 7120, cards, owners, bans), "Cards server");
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
                    result = CardElement(operation + "Result", Find(Text(call, "card"), Text(call, "alter")), Child(call, "caller"));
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
                    result = new XElement(X + "InsertResult", Insert(int.Parse(Text(call, "card")), Number(Text(call, "insert"))));
                    break;
                case "ActivateCard":
                    result = Activate(int.Parse(Text(call, "fk_st_201")), int.Parse(Text(call, "fk_Id_Fk_St_201")));
                    break;
                case "GetRestrictedItems":
                    result = RestrictedItems(Child(call, "card"), Parameters(call));
                    break;
                case "GetErrorDataSet":
                    result = ErrorDataSet(Text(call, "procedure"), Parameters(call));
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
            return parent == null ? null : parent.Elements().FirstOrDefault(e => e.Name.LocalName == name);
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

        // The procedure parameters the till sends (ParameterArray: ParameterName, ParameterValue), by name.
        static Dictionary<string, string> Parameters(XElement call)
        {
            var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            XElement list = Child(call, "parameters");
            if (list != null)
                foreach (var p in list.Elements())
                    parameters[Text(p, "ParameterName") ?? string.Empty] = Text(p, "ParameterValue");
            return parameters;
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

        IEnumerable<Reservation> Open(Card card)
        {
            return reservations.Where(r => r.CardId == card.Ptr && !r.Confirmed && r.Until > DateTime.Now);
        }

        // What the card has left: its balance less the open reservations that have not lapsed.
        decimal Available(Card card)
        {
            return card.Balance - Open(card).Sum(r => r.Amount);
        }

        decimal AvailablePersonal(Card card)
        {
            return card.PersonalBalance - Open(card).Sum(r => r.PersonalAmount);
        }

        // What the card paid today (the confirmed reservations of today).
        decimal DailyTurnover(Card card)
        {
            return reservations.Where(r => r.CardId == card.Ptr && r.Confirmed && r.ConfirmedAt.Date == DateTime.Today).Sum(r => r.Amount);
        }

        static bool IsToday(DateTime? date)
        {
            return date.HasValue && date.Value.Month == DateTime.Today.Month && date.Value.Day == DateTime.Today.Day;
        }

        // The card in the order of the till's Card type.
        XElement CardElement(string name, Card card, XElement caller)
        {
            if (card == null)
                return new XElement(X + name, Error(1, "Unknown card"));
            Owner owner = owners.FirstOrDefault(o => o.Id == card.OwnerId);
            int sector;
            int.TryParse(Text(caller, "Sector"), out sector);
            var element = new XElement(X + name,
                new XElement(X + "Ptr", card.Ptr),
                new XElement(X + "Track", card.Track),
                new XElement(X + "AlterTrack", card.AlterTrack ?? string.Empty),
                new XElement(X + "User",
                    new XElement(X + "Ptr", card.UserPtr),
                    new XElement(X + "Name", card.UserName ?? string.Empty),
                    new XElement(X + "Fk_St_201", card.Fk_St_201),
                    new XElement(X + "Fk_Id", card.Fk_Id),
                    new XElement(X + "IsBirthday", IsToday(card.BirthDate)),
                    new XElement(X + "IsSlava", IsToday(card.SlavaDate)),
                    card.DisplayedMessage == null ? null : new XElement(X + "DisplayedMessage", card.DisplayedMessage)),
                new XElement(X + "LoyaltyCardDiscounts", card.LoyaltyCardDiscounts.Select(d => new XElement(X + "LoyaltyCardDiscount",
                    new XElement(X + "DiscountType", d.DiscountType), new XElement(X + "PtrDiscount", d.PtrDiscount)))));
            if (card.ValidTo < DateTime.Now)
                element.Add(Error(2, "Card expired"));
            else if (card.Blocked)
                element.Add(Error(3, "Card blocked"));
            element.Add(
                owner == null ? null : new XElement(X + "Owner", new XElement(X + "Id", owner.Id), new XElement(X + "Name", owner.Name ?? string.Empty),
                    new XElement(X + "TaxCode", owner.TaxCode ?? string.Empty), new XElement(X + "Blocked", owner.Blocked)),
                card.ValidTo == DateTime.MaxValue ? null : new XElement(X + "Expired", card.ValidTo),
                new XElement(X + "IsPaymentCard", card.IsPaymentCard),
                new XElement(X + "CreditTypeId", card.CreditTypeId),
                new XElement(X + "Amount", card.Balance),
                new XElement(X + "AvailableAmount", Available(card)),
                new XElement(X + "AvailablePersonalAmount", AvailablePersonal(card)),
                new XElement(X + "Turnover", card.Turnover),
                new XElement(X + "DailyTurnover", DailyTurnover(card)),
                new XElement(X + "DailyLimit", card.DailyLimit),
                new XElement(X + "TransactionLimit", card.TransactionLimit),
                new XElement(X + "PoolOffs", card.PoolOffs.Select(p => new XElement(X + "PoolOff", new XElement(X + "Pool", p.Pool), new XElement(X + "Off", p.Off)))),
                new XElement(X + "SectorLock", card.LockedSectors.Contains(sector)),
                new XElement(X + "DiscountType", card.DiscountType),
                new XElement(X + "Pooler", card.Pooler),
                new XElement(X + "TurnoverLimit", card.TurnoverLimit),
                new XElement(X + "AllowedAdditionalPayments", card.AllowedAdditionalPayments));
            return element;
        }

        XElement Reserve(XElement request, long receipt)
        {
            var result = new XElement(X + "ReserveResult");
            foreach (var name in new[] { "CardId", "TransactionId", "ValidMinutes", "Amount", "PersonalAmount" })
                result.Add(new XElement(X + name, Text(request, name)));
            Card card = cards.FirstOrDefault(c => c.Ptr == int.Parse(Text(request, "CardId")));
            decimal amount = Number(Text(request, "Amount"));
            decimal personal = Number(Text(request, "PersonalAmount") ?? "0");
            if (card == null) { result.Add(Error(1, "Unknown card")); return result; }
            if (card.ValidTo < DateTime.Now) { result.Add(Error(2, "Card expired")); return result; }
            if (card.Blocked) { result.Add(Error(3, "Card blocked")); return result; }
            if (amount <= 0 || amount > Available(card) || (personal > 0 && personal > AvailablePersonal(card)))
            { result.Add(Error(4, "Not enough money on the card for receipt " + receipt)); return result; }
            if (amount > card.TransactionLimit || DailyTurnover(card) + amount > card.DailyLimit)
            { result.Add(Error(4, "Over the card's limit for receipt " + receipt)); return result; }

            var reservation = new Reservation
            {
                Ptr = reservations.Count + 1,
                CardId = card.Ptr,
                TransactionId = Guid.Parse(Text(request, "TransactionId")),
                Amount = amount,
                PersonalAmount = personal,
                Until = DateTime.Now.AddMinutes(Math.Max(1, int.Parse(Text(request, "ValidMinutes") ?? "0")))
            };
            reservations.Add(reservation);
            result.AddFirst(new XElement(X + "Ptr", reservation.Ptr));
            return result;
        }

        // Confirm books the held amount and adds the turnover the till sends; Cancel drops the hold.
        // Either answers no element when done.
        XElement Close(XElement request, string name, bool confirm)
        {
            Reservation reservation = request == null ? null : reservations.FirstOrDefault(r => r.Ptr == int.Parse(Text(request, "Ptr") ?? "0") && !r.Confirmed);
            if (reservation == null || (confirm && reservation.Until <= DateTime.Now))
                return new XElement(X + name, Error(4, "No open reservation"));
            if (confirm)
            {
                reservation.Confirmed = true;
                reservation.ConfirmedAt = DateTime.Now;
                Card card = cards.First(c => c.Ptr == reservation.CardId);
                card.Balance -= reservation.Amount;
                card.PersonalBalance -= reservation.PersonalAmount;
                card.Turnover += Number(Text(request, "Turnover") ?? "0");
            }
            else
                reservations.Remove(reservation);
            return null;
        }

        int Insert(int cardPtr, decimal amount)
        {
            Card card = cards.FirstOrDefault(c => c.Ptr == cardPtr);
            int code = card == null ? 1 : card.Blocked ? 3 : amount <= 0 ? 4 : 0;
            if (code == 0)
                card.Balance += amount;
            return code;
        }

        // The card bought by the holder's purchase is unblocked; 1 when no card has that purchase.
        XElement Activate(int partner, int purchase)
        {
            Card card = cards.FirstOrDefault(c => c.Fk_St_201 == partner && c.Fk_Id == purchase);
            if (card != null)
                card.Blocked = false;
            return new XElement(X + "ActivateCardResult", card == null ? 1 : 0);
        }

        // The till's card comes back with the ids of the asked items that the card's group may not buy.
        XElement RestrictedItems(XElement tillCard, Dictionary<string, string> parameters)
        {
            string id, items;
            parameters.TryGetValue("@Fk_InternaKartica", out id);
            parameters.TryGetValue("@parametar", out items);
            Card card = cards.FirstOrDefault(c => c.Ptr.ToString(CultureInfo.InvariantCulture) == id);
            var asked = (items ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim(), CultureInfo.InvariantCulture));
            var banned = card == null ? new int[0] : asked.Where(i => bans.Any(b => b.Group == card.Group && b.Item == i)).Distinct().ToArray();
            var result = new XElement(X + "card", tillCard == null ? null : tillCard.Elements().Where(e => e.Name.LocalName != "RestrictedItems"));
            result.Add(new XElement(X + "RestrictedItems", banned.Select(i => new XElement(X + "int", i))));
            return result;
        }

        // The procedures the till runs through the cards server: a top-up with the receipt's number.
        XElement ErrorDataSet(string procedure, Dictionary<string, string> parameters)
        {
            if (string.Equals(procedure, "sp_posInternaKarticaTransakcijaUplate", StringComparison.OrdinalIgnoreCase))
            {
                int code = Insert(int.Parse(parameters["@Id"], CultureInfo.InvariantCulture), Number(parameters["@Iznos"]));
                if (code == 0)
                    return new XElement(X + "GetErrorDataSetResult", new XElement(X + "Id", 0), new XElement(X + "ErrorState", "None"));
                return new XElement(X + "GetErrorDataSetResult", new XElement(X + "Id", code),
                    new XElement(X + "Message", code == 1 ? "Unknown card" : code == 3 ? "Card blocked" : "Amount refused"), new XElement(X + "ErrorState", "GeneralErrorsCausedByUser"));
            }
            return new XElement(X + "GetErrorDataSetResult", new XElement(X + "Id", 2812),
                new XElement(X + "Message", "Could not find stored procedure '" + procedure + "' (cards server stand-in)"), new XElement(X + "ErrorState", "GivenObjectOrEntityNotExist"));
        }
    }
}
