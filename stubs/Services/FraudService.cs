// Stand-in for the fraud management service and the self-scan shopping service, not part of the
// product (the till's FraudManagementHelperUtil client). Baskets are put in by a test or a person
// (Put: basket id, card, items with barcode, name, quantity, price in hundredths, weighed flag).
// smartShop/closeShopping gives the basket's items, smartShop/closedCumulativeShoppingCart its
// barcodes with summed quantities, smartShop/finishShopping closes it, smartShop/processQRData reads
// the basket a phone's QR code names (Base64 of "basketId;YYMM"). Behind Basic auth with the
// configured user: selfScan/openBasket starts a session under the request's uuid, selfScan/closeBasket
// keeps the actions and asks for a rescan of RescanPercent of the pieces (100: a full rescan),
// selfScan/rescanBasket lists the products whose rescanned quantity differs from the closed basket,
// selfScan/getBasket reads a closed basket, selfScan/finish ends the session. Errors come back as
// {"error": {"code", "message"}}.
// Run: StandIns.Services.exe FraudService PORT USER PASSWORD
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
    public class FraudService : HttpListenerService
    {
        public class Item
        {
            public string barcode, name, internalCode;
            public decimal quantity, price;
            public int FlagVaga;
        }

        public class Basket
        {
            public string card;
            public List<Item> items = new List<Item>();
            public bool closed, finished, opened, fraudFinished;
            public JArray actions;
        }

        readonly string user, password;
        public Dictionary<long, Basket> Baskets { get; } = new Dictionary<long, Basket>();
        /// <summary>Share of the basket's pieces the close-basket answer asks to rescan.</summary>
        public int RescanPercent { get; set; }

        public FraudService(int port, string user, string password) : base(port)
        {
            this.user = user;
            this.password = password;
            Start();
        }

        public void Put(long basketId, string card, params Item[] items)
        {
            lock (this)
                Baskets[basketId] = new Basket() { card = card, items = items.ToList() };
        }

        protected override void Answer(HttpListenerContext context)
        {
            JObject body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = JObject.Parse(reader.ReadToEnd());
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            object answer;
            if (path.Contains("/smartShop/"))
                answer = SmartShop(path.Substring(path.LastIndexOf('/') + 1), body);
            else if (context.Request.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)))
                answer = Error("401", "Bad credentials");
            else
                answer = SelfScan(path.Substring(path.LastIndexOf('/') + 1), body);
            Reply(context, 200, "application/json", JsonConvert.SerializeObject(answer));
        }

        static object Error(string code, string message)
        {
            return new { error = new { code, message } };
        }

        Basket Find(JToken id)
        {
            Basket basket;
            return id != null && Baskets.TryGetValue((long)id, out basket) ? basket : null;
        }

        object SmartShop(string operation, JObject body)
        {
            if (operation == "processQRData")
                return ProcessQRData((string)body["qrData"]);
            Basket basket = Find(body["basketId"]);
            if (basket == null || (body["cardcode"] != null && (string)body["cardcode"] != basket.card))
                return Error("404", "Korpa ne postoji");
            switch (operation)
            {
                case "closeShopping":
                    basket.closed = true;
                    return new
                    {
                        shoppedItems = basket.items.Select((i, n) => new { positionNumber = n + 1, scanCode = i.barcode, eanCode = i.barcode, internalCode = i.internalCode, name = i.name, quantity = i.quantity, priceBruto = i.price * i.quantity, priceNeto = i.price * i.quantity }),
                        coupons = new object[0]
                    };
                case "closedCumulativeShoppingCart":
                    if (!basket.closed)
                        return Error("409", "Korpa nije zatvorena");
                    return new { items = basket.items.GroupBy(i => i.barcode).Select(g => new { barcode = g.Key, quantity = g.Sum(i => i.quantity), FlagVaga = g.First().FlagVaga }) };
                case "finishShopping":
                    basket.finished = true;
                    return new { };
            }
            return Error("404", operation);
        }

        /// <summary>
        /// The QR code a customer's phone shows for a basket: here the Base64 of "basketId;YYMM" (the
        /// card's expiry). Answers the basket's id and card with that expiry.
        /// </summary>
        object ProcessQRData(string qrData)
        {
            string[] fields;
            try { fields = Encoding.UTF8.GetString(Convert.FromBase64String(qrData ?? string.Empty)).Split(';'); }
            catch (FormatException) { return Error("400", "QR kod nije ispravan"); }
            long id;
            Basket basket = fields.Length == 2 && long.TryParse(fields[0], out id) ? Find(id) : null;
            if (basket == null)
                return Error("404", "Korpa ne postoji");
            return new { basketId = long.Parse(fields[0]), cardCRD = basket.card, cardEXP = fields[1], noAdditionalItems = true, protectionFlag = false };
        }

        object SelfScan(string operation, JObject body)
        {
            JToken data = body["selfScanData"];
            string code = (string)(data == null ? body["selfscanCode"] : data["selfScanCode"]);
            long id;
            Basket basket = long.TryParse(code, out id) ? Find(id) : null;
            if (basket == null)
                return Error("404", "Nepoznata korpa " + code);
            switch (operation)
            {
                case "openBasket":
                    basket.opened = true;
                    return new { };
                case "closeBasket":
                    if (!basket.opened)
                        return Error("409", "Korpa nije otvorena");
                    basket.actions = (JArray)body["actions"];
                    decimal pieces = basket.actions.Sum(a => (decimal)a["rescanableUnitAmount"]);
                    return new { rescanPercentage = RescanPercent, rescanProductCount = (int)Math.Ceiling(pieces * RescanPercent / 100m) };
                case "getBasket":
                    return basket.actions == null ? Error("409", "Korpa nije zatvorena") : (object)new { };
                case "rescanBasket":
                    if (basket.actions == null)
                        return Error("409", "Korpa nije zatvorena");
                    var rescanned = ((JArray)body["rescanItems"]).GroupBy(r => (string)r["productCode"]).ToDictionary(g => g.Key, g => g.Sum(r => (decimal)r["unitAmount"]));
                    var difference = basket.actions.Where(a => (decimal)a["rescanableUnitAmount"] > 0).GroupBy(a => (string)a["productCode"])
                        .Select(g => new { code = g.Key, name = (string)g.First()["productName"], amount = (decimal)g.First()["amount"], units = g.Sum(a => (decimal)a["unitAmount"]) - (rescanned.ContainsKey(g.Key) ? rescanned[g.Key] : 0) })
                        .Where(d => d.units != 0 && (rescanned.ContainsKey(d.code) || (int)body["overrideRescanActionId"] == 6))
                        .Select(d => new { Product = new { d.code, d.name }, Amount = d.amount, unitAmount = d.units });
                    return new { rescanDifference = difference.ToList() };
                case "finish":
                    basket.fraudFinished = true;
                    return new { };
            }
            return Error("404", operation);
        }

        public static int Run(string[] args)
        {
            return Host(new FraudService(int.Parse(args[0]), args[1], args[2]), "FraudService");
        }
    }
}
