// Stand-in for the Serbian fiscal service (the local fiscal processor's ESIR HTTP API v3), not part of
// the product. It answers the paths Albeno.Fiscal.Srb calls: attention, status, pin, invoices, the
// signed invoice of a request, tax rates, environment parameters and the processor's information for
// the ESIR. An invoice is signed by counting it and hashing it, with the totals and tax amounts it
// computes from the request; the journal text is written from the same figures. Licence activation
// is always refused.
// Start: StandIns.Services.exe FiscalServiceSrb [port] [pin]   (port 7100, PIN 1234 by default)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns.Services
{
    public class FiscalServiceSrb : HttpListenerService
    {
        const string Uid = "STAND1N1";
        const string Tin = "100000001";
        static readonly object[][] TaxRates =
        {
            new object[] { "Ђ", 20m, "ОПШТИ" }, new object[] { "Е", 10m, "ПОСЕБНИ" },
            new object[] { "Г", 0m, "ОСЛОБОЂЕН" }, new object[] { "А", 0m, "НИЈЕ У ПДВ" },
        };
        static readonly Dictionary<string, string> PaymentNames = new Dictionary<string, string>
        {
            { "Other", "Друго безготовинско плаћање" }, { "Cash", "Готовина" }, { "Card", "Платна картица" },
            { "Check", "Чек" }, { "WireTransfer", "Пренос на рачун" }, { "Voucher", "Ваучер" }, { "MobileMoney", "Инстант плаћање" },
        };
        static readonly NumberFormatInfo Amounts = new NumberFormatInfo { NumberGroupSeparator = ".", NumberDecimalSeparator = "," };

        readonly string pin;
        readonly Dictionary<string, string> signedByRequestId = new Dictionary<string, string>();
        readonly Dictionary<string, int> typeCounters = new Dictionary<string, int>();
        bool pinEntered;
        int totalCounter;
        string lastInvoiceNumber = "";
        string userDeviceName;

        public FiscalServiceSrb(int port, string pin = "1234") : base(port)
        {
            this.pin = pin;
            Start();
        }

        public static int Run(string[] args)
        {
            return Host(new FiscalServiceSrb(args.Length > 0 ? int.Parse(args[0]) : 7100, args.Length > 1 ? args[1] : "1234"), "Serbian fiscal service");
        }

        protected override void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            if (path == "api/v3/attention")
                Reply(context, 200, "application/json", "");
            else if (path == "api/v3/status")
                Json(context, new
                {
                    isPinRequired = !pinEntered, auditRequired = false, sdcDateTime = DateTime.Now, lastInvoiceNumber,
                    protocolVersion = "3.0", secureElementVersion = "3.0", hardwareVersion = "1.0", softwareVersion = "1.0",
                    deviceSerialNumber = Uid, make = "Stand-in", model = "L-PFR", mssc = new string[0],
                    gsc = new[] { pinEntered ? "0000" : "1500" }, supportedLanguages = new[] { "sr-Cyrl-RS", "en-US" },
                    uid = Uid, taxCoreApi = "http://127.0.0.1:" + Port + "/", currentTaxRates = TaxRateGroup(), allTaxRates = new[] { TaxRateGroup() },
                });
            else if (path == "api/v3/pin")
            {
                pinEntered = JsonConvert.DeserializeObject<string>(body) == pin;
                Reply(context, 200, "text/plain", pinEntered ? "0100" : "2100");
            }
            else if (path == "api/v3/invoices" && context.Request.HttpMethod == "POST")
                Sign(context, JObject.Parse(body));
            else if (path.StartsWith("api/v3/invoices/"))
            {
                string signed;
                if (signedByRequestId.TryGetValue(path.Substring("api/v3/invoices/".Length), out signed))
                    Reply(context, 200, "application/json", signed);
                else
                    Reply(context, 404, "application/json", "{\"Message\":\"No invoice for this request\"}");
            }
            else if (path == "api/v3/tax-rates")
                Json(context, TaxRateGroup());
            else if (path == "api/v3/environment-parameters")
                Json(context, new
                {
                    organizationName = "Stand-in tax authority", serverTimeZone = "Central Europe Standard Time", street = "", city = "Beograd",
                    country = "RS", endpoints = new Dictionary<string, string> { { "taxpayerAdminPortal", "http://127.0.0.1:" + Port + "/" } },
                    environmentName = "stand-in", ntpServer = "127.0.0.1", defaultLanguage = "sr-Cyrl-RS", supportedLanguages = new[] { "sr-Cyrl-RS", "en-US" },
                });
            else if (path == "GetLPFRInfoForESIR")
                Json(context, new
                {
                    LPFRStatus = pinEntered ? "Ready" : "PinRequired", CardReaderName = "stand-in", SEPresent = true, LPFRInitialised = true,
                    PinEntered = pinEntered, NumberOfUnsentDocuments = 0, Uid, BusinessName = "Prodavnica", LocationName = "Prodavnica 1",
                    Tin, Address = "Glavna 1", District = "Beograd", LastInvoiceNumber = lastInvoiceNumber, SerialNumber = Uid, UserDeviceName = userDeviceName,
                });
            else if (path.StartsWith("ChangeUserDeviceName/"))
            {
                userDeviceName = Uri.UnescapeDataString(path.Substring("ChangeUserDeviceName/".Length));
                Reply(context, 200, "application/json", "");
            }
            else if (path == "LicencingFromESIR")
                Reply(context, 403, "text/plain", "Licence refused");
            else
                Reply(context, 404, "text/plain", "No such path: " + path);
        }

        static object TaxRateGroup()
        {
            return new
            {
                validFrom = new DateTime(2024, 1, 1), groupId = 1,
                taxCategories = TaxRates.Select((t, i) => new { name = (string)t[2], categoryType = "TaxOnNet", taxRates = new[] { new { rate = (decimal)t[1], label = (string)t[0] } }, orderId = i + 1 }),
            };
        }

        void Sign(HttpListenerContext context, JObject req)
        {
            if (!pinEntered)
            {
                Reply(context, 400, "application/json", "{\"Message\":\"1500 Pin Code Required\"}");
                return;
            }
            string invoiceType = (string)req["invoiceType"] ?? "Normal", transactionType = (string)req["transactionType"] ?? "Sale";
            var items = req["items"].Select(i => new
            {
                name = (string)i["name"], quantity = (decimal)i["quantity"], unitPrice = (decimal)i["unitPrice"],
                total = i["totalAmount"] != null ? (decimal)i["totalAmount"] : Math.Round((decimal)i["unitPrice"] * (decimal)i["quantity"], 2),
                label = (string)i["labels"][0],
            }).ToList();
            if (items.Any(i => !TaxRates.Any(t => (string)t[0] == i.label)))
            {
                Reply(context, 400, "application/json", "{\"Message\":\"2310 Invalid tax labels\"}");
                return;
            }
            var taxItems = items.GroupBy(i => i.label).Select(g =>
            {
                var t = TaxRates.First(r => (string)r[0] == g.Key);
                decimal rate = (decimal)t[1], gross = g.Sum(i => i.total);
                return new { categoryType = 0, label = g.Key, amount = Math.Round(gross * rate / (100 + rate), 4), rate, categoryName = (string)t[2] };
            }).ToList();
            decimal totalAmount = items.Sum(i => i.total);

            totalCounter++;
            string key = invoiceType + transactionType;
            typeCounters[key] = (typeCounters.ContainsKey(key) ? typeCounters[key] : 0) + 1;
            string suffix = invoiceType.Substring(0, 1) + transactionType.Substring(0, 1);
            string invoiceNumber = Uid + "-" + Uid + "-" + totalCounter;
            lastInvoiceNumber = invoiceNumber;
            DateTime sdcDateTime = DateTime.Now;
            string signature;
            using (var sha = SHA256.Create())
                signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(req.ToString(Formatting.None) + "|" + invoiceNumber + "|" + sdcDateTime.ToString("o"))));

            var sb = new StringBuilder();
            Action<string> line = s => sb.Append(s + "\r\n");
            Func<string, string> centre = s => (new string(' ', Math.Max(0, (40 - s.Length) / 2)) + s).PadRight(40);
            Func<string, decimal, string> amountLine = (label, value) => label + value.ToString("n2", Amounts).PadLeft(40 - label.Length);
            bool fiscal = invoiceType == "Normal" || invoiceType == "Advance";
            line(fiscal ? "============ ФИСКАЛНИ РАЧУН ============" : centre("ОВО НИЈЕ ФИСКАЛНИ РАЧУН"));
            foreach (var s in new[] { Tin, "Prodavnica", "Prodavnica 1", "Glavna 1", "Beograd" })
                line(centre(s));
            line("Касир:" + ((string)req["cashier"] ?? "").PadLeft(34));
            line("ЕСИР број:" + ((string)req["invoiceNumber"] ?? "").PadLeft(30));
            if (req["buyerId"] != null)
                line("ИД купца:" + ((string)req["buyerId"]).PadLeft(31));
            if (req["referentDocumentNumber"] != null)
            {
                line("Реф. број:" + ((string)req["referentDocumentNumber"]).PadLeft(30));
                line("Реф. време:" + ((DateTime)req["referentDocumentDT"]).ToString("dd.MM.yyyy. HH:mm:ss").PadLeft(29));
            }
            line(("-------" + (transactionType == "Refund" ? "РЕФУНДАЦИЈА" : "ПРОДАЈА") + "-------").PadRight(40, '-'));
            line("Артикли");
            line(new string('=', 40));
            line("Назив   Цена         Кол.         Укупно");
            foreach (var i in items)
            {
                line(i.name + " (" + i.label + ")");
                line(i.unitPrice.ToString("n2", Amounts).PadLeft(14) + i.quantity.ToString("0.###", Amounts).PadLeft(12) + i.total.ToString("n2", Amounts).PadLeft(14));
            }
            line(new string('-', 40));
            line(amountLine("Укупан износ:", totalAmount));
            foreach (var p in req["payment"] ?? new JArray())
                line(amountLine(PaymentNames[(string)p["paymentType"]] + ":", (decimal)p["amount"]));
            line(new string('=', 40));
            line("Ознака       Име      Стопа        Порез");
            foreach (var t in taxItems)
                line(t.label.PadRight(8) + t.categoryName.PadRight(12) + (t.rate.ToString("0.00", Amounts) + "%").PadLeft(8) + t.amount.ToString("n2", Amounts).PadLeft(12));
            line(new string('-', 40));
            line(amountLine("Укупан износ пореза:", taxItems.Sum(t => t.amount)));
            line(new string('=', 40));
            line("ПФР време:" + sdcDateTime.ToString("dd.MM.yyyy. HH:mm:ss").PadLeft(30));
            line("ПФР број рачуна:" + invoiceNumber.PadLeft(24));
            line("Бројач рачуна:" + (typeCounters[key] + "/" + totalCounter + suffix).PadLeft(26));
            line(new string('=', 40));
            line(fiscal ? "======== КРАЈ ФИСКАЛНОГ РАЧУНА =========" : centre("ОВО НИЈЕ ФИСКАЛНИ РАЧУН"));

            string response = JsonConvert.SerializeObject(new
            {
                requestedBy = Uid, sdcDateTime, invoiceCounter = typeCounters[key] + "/" + totalCounter + suffix, invoiceCounterExtension = suffix,
                invoiceNumber, taxItems, verificationUrl = "http://127.0.0.1:" + Port + "/v/?vl=" + Uri.EscapeDataString(signature),
                journal = sb.ToString(), signedBy = Uid, signature, totalCounter, transactionTypeCounter = typeCounters[key], totalAmount,
                taxGroupRevision = 1, businessName = "Prodavnica", tin = Tin, locationName = "Prodavnica 1", address = "Glavna 1", district = "Beograd", mrc = "00-0000-" + Uid,
            });
            string requestId = context.Request.Headers["RequestId"];
            if (!string.IsNullOrEmpty(requestId))
                signedByRequestId[requestId] = response;
            context.Response.Headers["RequestId"] = requestId ?? "";
            Reply(context, 200, "application/json", response);
        }

        static void Json(HttpListenerContext context, object value)
        {
            Reply(context, 200, "application/json", JsonConvert.SerializeObject(value));
        }
    }
}
