// Stand-in for the replicator (the loyalty service's REST endpoint that the till's
// ReplicatorManager posts each card receipt to: POST {address}/{insert method} with a Bearer key),
// not part of the product. It takes a receipt when the Bearer key is the one it was started with
// and the body is a receipt (card track and total), and keeps what it took; an unknown key gets 401
// "Nepoznat ključ", a body that is no receipt 400.
// Start: StandIns.Services.exe Replicator [port] [key]   (port 7140 and key "demo-key" by default)
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;

namespace StandIns.Services
{
    public class Replicator : HttpListenerService
    {
        readonly string key;
        readonly List<JObject> receipts = new List<JObject>();

        public Replicator(int port, string key) : base(port)
        {
            this.key = key;
            Start();
        }

        public IList<JObject> Receipts { get { return receipts; } }

        public static int Run(string[] args)
        {
            return Host(new Replicator(args.Length > 0 ? int.Parse(args[0]) : 7140, args.Length > 1 ? args[1] : "demo-key"), "Replicator");
        }

        protected override void Answer(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "POST")
            {
                Reply(context, 405, "text/plain", "POST a receipt");
                return;
            }
            if (context.Request.Headers["Authorization"] != "Bearer " + key)
            {
                Reply(context, 401, "text/plain", "Nepoznat ključ");
                return;
            }
            JObject receipt;
            try
            {
                using (var reader = new StreamReader(context.Request.InputStream))
                    receipt = JObject.Parse(reader.ReadToEnd());
            }
            catch (Newtonsoft.Json.JsonException)
            {
                receipt = null;
            }
            if (receipt == null || receipt["zapisNaKartici"] == null || receipt["krajnjiIznosRacuna"] == null)
            {
                Reply(context, 400, "text/plain", "Not a receipt");
                return;
            }
            receipts.Add(receipt);
            Reply(context, 200, "application/json", "{\"status\":\"OK\",\"count\":" + receipts.Count + "}");
        }
    }
}
