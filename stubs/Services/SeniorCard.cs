// Stand-in for the senior (pensioner) card service, not part of the product: answers
// GET {prefix}{method}/{card} with a Bearer token as 018 Albeno.SeniorCardAPI reads it, from a
// card list it keeps (card number -> status: 1 active, 2 cancelled, 3 excluded; others are unknown).
// Run: StandIns.Services.exe SeniorCard PORT TOKEN [CARD=STATUS ...]
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace StandIns.Services
{
    public class SeniorCard : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string token;
        public ConcurrentDictionary<string, int> Cards { get; } = new ConcurrentDictionary<string, int>();

        public SeniorCard(int port, string token)
        {
            this.token = token;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                var response = context.Response;
                if (context.Request.Headers["Authorization"] != "Bearer " + token)
                {
                    response.StatusCode = 401;
                    response.Close();
                    continue;
                }
                var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                var card = segments[segments.Length - 1];
                object body = Cards.TryGetValue(card, out int status)
                    ? new { status = new { code = "SUCCESS", message = "OK" }, payload = new { cardNumber = card, status } }
                    : (object)new { status = new { code = "BENEFICIARY_CARD_MISSING", message = "Card " + card + " is not known" }, payload = (object)null };
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                response.ContentType = "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        public static int Run(string[] args)
        {
            using (var service = new SeniorCard(int.Parse(args[0]), args[1]))
            {
                for (int i = 2; i < args.Length; i++)
                {
                    var pair = args[i].Split('=');
                    service.Cards[pair[0]] = int.Parse(pair[1]);
                }
                Console.WriteLine("senior card service on port " + args[0] + "; Enter stops it");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
