// Stand-in for the LifeStart points service, not part of the product: issues API keys
// (POST /api/Life/GetApiKeyJson), checks the "signature" header of each request
// (POST /api/Life/ReqJson: base64 of the hex SHA-512 of the fields 019 Albeno.StartLife signs,
// joined by "|", ending with an API key it issued) and keeps a points balance per card that
// LYT_SETPOINTS changes by the request's totalamount. Answer codes as the client reads them:
// 0 OK, 4 invalid data, 5 access error.
// Run: StandIns.Services.exe LifeStart PORT USER PASSWORD [CARD=POINTS ...]
using System;
using System.Collections.Concurrent;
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
    public class LifeStart : HttpListenerService
    {
        private readonly string user, password;
        private readonly ConcurrentDictionary<string, bool> keys = new ConcurrentDictionary<string, bool>();
        public ConcurrentDictionary<string, decimal> Points { get; } = new ConcurrentDictionary<string, decimal>();

        public LifeStart(int port, string user, string password) : base(port)
        {
            this.user = user;
            this.password = password;
            Start();
        }

        public static string Signature(params string[] fields)
        {
            using (var sha = SHA512.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", fields)));
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Concat(hash.Select(b => b.ToString("x2")))));
            }
        }

        protected override void Answer(HttpListenerContext context)
        {
            JObject request;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                request = JObject.Parse(reader.ReadToEnd());
            var answer = context.Request.Url.AbsolutePath.EndsWith("/GetApiKeyJson")
                ? ApiKey(request)
                : Request(request, context.Request.Headers["signature"]);
            Reply(context, 200, "application/json", JsonConvert.SerializeObject(answer));
        }

        private object ApiKey(JObject request)
        {
            if ((string)request["username"] != user || (string)request["password"] != password)
                return new { requestid = (string)request["requestid"], status = new { code = 5, description = "Pogrešno korisničko ime ili lozinka" } };
            var key = Guid.NewGuid().ToString("N");
            keys[key] = true;
            return new { requestid = (string)request["requestid"], status = new { code = 0, description = "OK" }, data = new { apikey = key } };
        }

        private object Request(JObject request, string signature)
        {
            var requestId = (string)request["requestid"];
            var parameters = (JObject)request["parameters"];
            var card = (string)parameters["cardno"];
            bool set = (string)request["command"] == "LYT_SETPOINTS";
            var signed = set
                ? new[] { (string)request["chainid"], (string)parameters["billno"], (string)parameters["totalamount"], requestId }
                : new[] { (string)request["chainid"], requestId };
            if (!keys.Keys.Any(key => Signature(signed.Concat(new[] { key }).ToArray()) == signature))
                return new { requestid = requestId, status = new { code = 5, description = "Neispravan potpis" } };
            if (!Points.ContainsKey(card))
                return new { requestid = requestId, status = new { code = 4, description = "Nepoznata kartica" }, data = new { errors = new[] { new { name = "cardno", message = "Kartica ne postoji" } } } };
            if (set && !decimal.TryParse((string)parameters["totalamount"], NumberStyles.Number, CultureInfo.InvariantCulture, out _))
                return new { requestid = requestId, status = new { code = 4, description = "Neispravan iznos" }, data = new { errors = new[] { new { name = "totalamount", message = (string)parameters["totalamount"] } } } };
            var balance = set
                ? Points.AddOrUpdate(card, 0, (c, old) => old + decimal.Parse((string)parameters["totalamount"], CultureInfo.InvariantCulture))
                : Points[card];
            return new
            {
                requestid = requestId,
                status = new { code = 0, description = "OK" },
                data = new { lifeamount = balance.ToString("0.00", CultureInfo.InvariantCulture), yearsinsurance = 1, active = true, amountmax = balance.ToString("0.00", CultureInfo.InvariantCulture) }
            };
        }

        public static int Run(string[] args)
        {
            var service = new LifeStart(int.Parse(args[0]), args[1], args[2]);
            TakeCards(service.Points, args, 3, s => decimal.Parse(s, CultureInfo.InvariantCulture));
            return Host(service, "LifeStart service");
        }
    }
}
