// Stand-in for the SuperCard loyalty platform (JSON over HTTP, Basic credentials), not part of the
// product: the paths 034 IxdaTia.TelmeTec.InitializePaths sets. It knows the cards it is started with,
// each with the offer/coupon codes it may redeem, and keeps what it is sent:
//   POST accountInfo                points from the transactions sent for the card so far
//   POST transaction                records a sale; it earns 1 point for each whole 100 of its amount; the reserved coupon
//                                  items it names (couponRedemptionItemId of authorizationTransactionId) are used
//   POST redeemOffer | couponRedemption          reserves the card's free codes (item status 50 = OK)
//   PUT  redeemOffer|couponRedemption/{id}/confirm   uses the reserved items listed by id
//   PUT  redeemOffer|couponRedemption/{request code}/cancel   frees what that request reserved
// A wrong user or password gets 401; an unknown card gets resultCode ERROR. Codes given under an empty card
// name (":CODE,...") are coupons of no card: a request without a card (cardCode "") redeems them.
//   POST payment                   pays from the card's balance (Balances; refused beyond it), kept by payment request code
//   PUT  payment/{request code}/cancel   gives a payment back to the balance
//   POST archiveDocument           the card holders' digital receipts: each document's file must be base64 of a PDF;
//                                  kept by document id with its metadata
// A card listed in DigitalReceipts wants its receipts digitally (digitalReceipt in account info and transaction);
// a card given as @CARD is listed there.
// Run: StandIns.Services.exe SuperCard PORT USER PASSWORD [@]CARD[=BALANCE][:CODE,CODE...] ...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns.Services
{
    public class SuperCard : HttpListenerService
    {
        private class Account
        {
            public readonly List<decimal> Points = new List<decimal>();
            public readonly List<decimal> Amounts = new List<decimal>();
            public readonly Dictionary<string, string> Codes = new Dictionary<string, string>();   // code -> free, reserved or used
        }

        private class Item
        {
            public long Id;
            public string Code;
        }

        private class Redemption
        {
            public long Id;
            public string RequestCode, Card;
            public List<Item> Items = new List<Item>();
        }

        private readonly string authorization;
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly List<Redemption> redemptions = new List<Redemption>();
        private long lastId;

        public SuperCard(int port, string user, string password, params string[] cards) : base(port)
        {
            authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            foreach (string card in cards)
            {
                string[] parts = card.TrimStart('@').Split(':'), name = parts[0].Split('=');
                if (card.StartsWith("@")) DigitalReceipts.Add(name[0]);
                var account = accounts[name[0]] = new Account();
                if (name.Length > 1) Balances[name[0]] = decimal.Parse(name[1], System.Globalization.CultureInfo.InvariantCulture);
                foreach (string code in parts.Length > 1 ? parts[1].Split(',') : new string[0]) account.Codes[code] = "free";
            }
            Start();
        }

        /// <summary>What became of a card's code: free, reserved or used (null when the card does not have it).</summary>
        /// <summary>The money on each card that may pay a bill (account summary balance.amount and its one regular account item).</summary>
        public Dictionary<string, decimal> Balances { get; } = new Dictionary<string, decimal>();

        private readonly Dictionary<string, Tuple<string, decimal>> payments = new Dictionary<string, Tuple<string, decimal>>();

        /// <summary>Cards whose holders take their receipts digitally.</summary>
        public HashSet<string> DigitalReceipts { get; } = new HashSet<string>();

        /// <summary>The archived receipts by document id: the PDF and the metadata sent with it.</summary>
        public Dictionary<string, Tuple<byte[], JObject>> Archive { get; } = new Dictionary<string, Tuple<byte[], JObject>>();

        public string CodeState(string card, string code)
        {
            return accounts.TryGetValue(card, out var account) && account.Codes.TryGetValue(code, out var state) ? state : null;
        }

        protected override void Answer(HttpListenerContext context)
        {
            JToken request;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                string body = reader.ReadToEnd();
                request = body.Length == 0 ? new JObject() : JToken.Parse(body);
            }
            if (context.Request.Headers["Authorization"] != authorization)
            {
                Reply(context, 401, "application/json", JsonConvert.SerializeObject(new { code = "401", message = "Neispravni korisnik ili lozinka" }));
                return;
            }
            string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            Reply(context, 200, "application/json", JsonConvert.SerializeObject(Answer(path, request)));
        }

        private object Answer(string[] path, JToken body)
        {
            if (path[path.Length - 1] == "archiveDocument") return ArchiveDocuments((JArray)body);
            var request = (JObject)body;
            string last = path[path.Length - 1];
            bool byKey = (last == "confirm" || last == "cancel") && path.Length >= 3;
            string operation = byKey ? path[path.Length - 3] + "/" + last : last;
            string key = byKey ? Uri.UnescapeDataString(path[path.Length - 2]) : null;
            switch (operation)
            {
                case "accountInfo": return AccountInfo((string)request.SelectToken("transactionData.cardCode"));
                case "transaction": return Transaction((JObject)request["transaction"]);
                case "redeemOffer": return Redeem((JObject)request["redeemOfferRequest"], "redeemOffers", false);
                case "couponRedemption": return Redeem((JObject)request["couponRedemption"], "barcodes", true);
                case "redeemOffer/confirm": return Confirm(key, request["subjectOfferIds"]);
                case "couponRedemption/confirm": return Confirm(key, request["couponRedemptionItemIds"]);
                case "payment": return Payment((JObject)request["paymentRequest"]);
                case "payment/cancel": return CancelPayment(key);
                case "redeemOffer/cancel":
                case "couponRedemption/cancel": return Cancel(key, request["redeemOffers"]);
            }
            return Error("UNKNOWN_OPERATION", operation);
        }

        private static object Error(string name, string description)
        {
            return new { resultCode = "ERROR", status = new { statusId = 0, name, description } };
        }

        private object Summary(Account account)
        {
            string card = accounts.First(a => a.Value == account).Key;
            decimal amount = Balances.TryGetValue(card, out var balance) ? balance : 0m;
            DateTime validTo = DateTime.Today.AddYears(1);
            // The balance is also the card's one balance item: a regular account (type 1), to be used by the balance's date.
            var item = new { paymentAccount = new { paymentAccountType = new { paymentAccountTypeId = 1 }, redeemValidTo = validTo.ToString("dd.MM.yyyy HH:mm:ss"), discountPercentage = 0 }, amount };
            return new
            {
                points = new { collectedPoints = account.Points.Sum(), redeemedPoints = 0, currentPoints = account.Points.Sum() },
                analytics = new { amountSpent = account.Amounts.Sum() },
                balance = new { amount, discountAmount = 0m, validTo = validTo.ToString("dd.MM.yyyy"), accountBalanceItems = new[] { item } }
            };
        }

        private object Payment(JObject input)
        {
            string card = (string)input.SelectToken("transactionData.cardCode");
            if (card == null || !accounts.TryGetValue(card, out var account)) return Error("CARD_NOT_FOUND", card);
            decimal amount = ((decimal?)input["amount"] ?? 0) + ((decimal?)input["discountAmount"] ?? 0);
            decimal balance = Balances.TryGetValue(card, out var b) ? b : 0m;
            if (amount <= 0 || amount > balance) return Error("INSUFFICIENT_BALANCE", "Nedovoljno sredstava: " + balance);
            Balances[card] = balance - amount;
            payments[(string)input["paymentRequestCode"]] = Tuple.Create(card, amount);
            return new { resultCode = "OK", transactionId = ++lastId, accountSummary = Summary(account) };
        }

        private object CancelPayment(string requestCode)
        {
            if (requestCode == null || !payments.TryGetValue(requestCode, out var payment)) return Error("PAYMENT_NOT_FOUND", requestCode);
            payments.Remove(requestCode);
            Balances[payment.Item1] += payment.Item2;
            return new { resultCode = "OK", transactionId = ++lastId, accountSummary = Summary(accounts[payment.Item1]) };
        }

        private object AccountInfo(string card)
        {
            if (card == null || !accounts.TryGetValue(card, out var account)) return Error("CARD_NOT_FOUND", card);
            return new
            {
                resultCode = "OK",
                transactionId = ++lastId,
                digitalReceipt = DigitalReceipts.Contains(card),
                accountSummary = Summary(account),
                activatedOffers = account.Codes.Where(c => c.Value == "free").Select(c => new { barcode = c.Key, promotionCode = c.Key }).ToArray()
            };
        }

        private object Transaction(JObject transaction)
        {
            string card = (string)transaction.SelectToken("transactionData.cardCode");
            if (card == null || !accounts.TryGetValue(card, out var account)) return Error("CARD_NOT_FOUND", card);
            decimal amount = (decimal?)transaction["amount"] ?? (transaction["transactionItems"] ?? new JArray()).Sum(i => (decimal?)i["amount"] ?? 0);
            decimal points = Math.Floor(amount / 100);
            // The card's coupons the sale used, named by their redemption and item: used.
            foreach (var item in (transaction["transactionItems"] ?? new JArray()).Where(i => ((long?)i["couponRedemptionItemId"] ?? 0) > 0))
                Confirm((string)item["authorizationTransactionId"], new JArray(item["couponRedemptionItemId"]));
            account.Amounts.Add(amount);
            account.Points.Add(points);
            return new
            {
                resultCode = "OK",
                transactionId = ++lastId,
                digitalReceipt = DigitalReceipts.Contains(card),
                accountSummary = Summary(account),
                transactionItems = new[] { new { transactionItemTypeId = 0, amount, points } }
            };
        }

        private object Redeem(JObject input, string codesName, bool coupons)
        {
            string card = (string)input.SelectToken("transactionData.cardCode");
            if (card == null || !accounts.TryGetValue(card, out var account)) return Error("CARD_NOT_FOUND", card);
            var redemption = new Redemption { Id = ++lastId, RequestCode = (string)input["redeemRequestCode"], Card = card };
            var items = new List<object>();
            foreach (string code in (input[codesName] ?? new JArray()).Values<string>())
            {
                bool free = account.Codes.TryGetValue(code, out var state) && state == "free";
                var item = new Item { Id = ++lastId, Code = code };
                if (free)
                {
                    account.Codes[code] = "reserved";
                    redemption.Items.Add(item);
                }
                var status = free ? new { statusId = 50, name = "OK", description = "" } : new { statusId = -1, name = "NOT_AVAILABLE", description = "Kupon nije raspoloziv: " + code };
                items.Add(coupons ? (object)new { couponRedemptionItemId = item.Id, barcode = code, status } : new { subjectOfferId = item.Id, subjectOfferCode = code, status });
            }
            redemptions.Add(redemption);
            if (coupons) return new { resultCode = "OK", transactionId = redemption.Id, couponRedemptionItems = items };
            return new { resultCode = "OK", transactionId = redemption.Id, redeemOffers = items };
        }

        private object ArchiveDocuments(JArray documents)
        {
            foreach (JObject document in documents)
            {
                string id = (string)document["document_id"];
                byte[] pdf;
                try { pdf = Convert.FromBase64String((string)document.SelectToken("document_file.data") ?? ""); }
                catch (FormatException) { pdf = new byte[0]; }
                if (string.IsNullOrEmpty(id) || pdf.Length < 5 || Encoding.ASCII.GetString(pdf, 0, 5) != "%PDF-")
                    return new { status = "ERROR", code = "INVALID_DOCUMENT", message = "Dokument nije PDF: " + id };
                Archive[id] = Tuple.Create(pdf, (JObject)document["metadata"] ?? new JObject());
            }
            return new { status = "OK" };
        }

        private object Confirm(string id, JToken itemIds)
        {
            var redemption = redemptions.FirstOrDefault(r => r.Id.ToString() == id);
            // No list of items (the till confirms with none) confirms every item the redemption reserved.
            var ids = itemIds == null || itemIds.Type == JTokenType.Null ? redemption?.Items.Select(item => item.Id).ToList() : itemIds.Values<long>().ToList();
            if (redemption == null || ids.Any(i => redemption.Items.All(item => item.Id != i))) return Error("REDEMPTION_NOT_FOUND", id);
            foreach (var item in redemption.Items.Where(item => ids.Contains(item.Id))) accounts[redemption.Card].Codes[item.Code] = "used";
            return new { resultCode = "OK", transactionId = redemption.Id };
        }

        private object Cancel(string requestCode, JToken codes)
        {
            var redemption = redemptions.FirstOrDefault(r => r.RequestCode == requestCode);
            if (redemption == null) return Error("REDEMPTION_NOT_FOUND", requestCode);
            var listed = (codes ?? new JArray()).Values<string>().ToList();
            foreach (var item in redemption.Items.Where(item => listed.Count == 0 || listed.Contains(item.Code)))
            {
                if (accounts[redemption.Card].Codes[item.Code] == "reserved") accounts[redemption.Card].Codes[item.Code] = "free";
            }
            return new { resultCode = "OK", transactionId = redemption.Id };
        }

        public static int Run(string[] args)
        {
            return Host(new SuperCard(int.Parse(args[0]), args[1], args[2], args.Skip(3).ToArray()), "SuperCard service");
        }
    }
}
