// Stand-in for the ProfitApp cashback service, not part of the product: tokens (auth/token,
// auth/token/refresh) and, behind a valid Bearer token, cashback credited to a card
// (restricted/api/2.0/transactions/cashback: a tenth of the cashback groups' amounts), payment from
// the card's balance (.../payment: refused with 400 beyond the balance) and revert of a cashback
// (.../revert-cashback). Balances are kept per card code; amounts are read with a decimal point.
// Run: StandIns.Services.exe ProfitApp PORT USER PASSWORD [CARD=BALANCE ...]
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns.Services
{
    public class ProfitApp : HttpListenerService
    {
        private readonly string user, password;
        private readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<long, Tuple<string, decimal>> cashbacks = new ConcurrentDictionary<long, Tuple<string, decimal>>();
        private long lastTransaction;
        public ConcurrentDictionary<string, decimal> Balances { get; } = new ConcurrentDictionary<string, decimal>();
        /// <summary>Seconds a token lives; a test may shorten it to see a refresh.</summary>
        public int TokenSeconds { get; set; } = 3600;

        public ProfitApp(int port, string user, string password) : base(port)
        {
            this.user = user;
            this.password = password;
            Start();
        }

        private static decimal Amount(JToken value) => decimal.Parse((string)value, CultureInfo.InvariantCulture);

        protected override void Answer(HttpListenerContext context)
        {
            JObject body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = JObject.Parse(reader.ReadToEnd());
            var path = context.Request.Url.AbsolutePath.TrimEnd('/');
            var bearer = (context.Request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            int status;
            object answer;
            if (path.EndsWith("/auth/token/refresh"))
                answer = tokens.TryRemove(bearer, out _) ? Token(out status) : Error(401, "Token is not valid", out status);
            else if (path.EndsWith("/auth/token"))
                answer = (string)body["username"] == user && (string)body["password"] == password ? Token(out status) : Error(401, "Bad credentials", out status);
            else if (!tokens.ContainsKey(bearer))
                answer = Error(401, "Token is not valid", out status);
            else
                answer = Transaction(path.Substring(path.LastIndexOf('/') + 1), body, out status);
            Reply(context, status, "application/json", JsonConvert.SerializeObject(answer));
        }

        private object Token(out int status)
        {
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = true;
            status = 200;
            return new { type = "Bearer", access_token = token, expires_in = TokenSeconds };
        }

        private static object Error(int code, string message, out int status)
        {
            status = code;
            return new { status = code.ToString(), message };
        }

        private object Transaction(string operation, JObject body, out int status)
        {
            long id = Interlocked.Increment(ref lastTransaction);
            var card = (string)body["code"];
            decimal moved;
            switch (operation)
            {
                case "cashback":
                    if (!Balances.ContainsKey(card)) return Error(400, "Customer balance not found.", out status);
                    moved = Math.Round(body["cashback_groups"].Sum(g => Amount(g["amount"])) / 10m, 2);
                    Balances[card] += moved;
                    cashbacks[id] = Tuple.Create(card, moved);
                    break;
                case "payment":
                    if (!Balances.ContainsKey(card)) return Error(400, "Customer balance not found.", out status);
                    moved = Amount(body["base_amount"]);
                    if (moved > Balances[card]) return Error(400, "Insufficient balance.", out status);
                    Balances[card] -= moved;
                    break;
                case "revert-cashback":
                    if (!cashbacks.TryRemove((long)body["transaction_id"], out var credited)) return Error(400, "Transaction not found.", out status);
                    card = credited.Item1;
                    moved = credited.Item2;
                    Balances[card] -= moved;
                    break;
                default:
                    return Error(404, "Unknown path", out status);
            }
            status = 201;
            return new
            {
                transaction_id = id.ToString(),
                cashback = moved.ToString("0.00", CultureInfo.InvariantCulture),
                currency = (string)body["currency"],
                request_id = (string)body["request_id"],
                transaction_fee = "0.00"
            };
        }

        public static int Run(string[] args)
        {
            var service = new ProfitApp(int.Parse(args[0]), args[1], args[2]);
            TakeCards(service.Balances, args, 3, s => decimal.Parse(s, CultureInfo.InvariantCulture));
            return Host(service, "ProfitApp service");
        }
    }
}
