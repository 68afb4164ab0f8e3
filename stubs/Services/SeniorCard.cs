// Stand-in for the senior (pensioner) card service, not part of the product: answers
// GET {prefix}{method}/{card} with a Bearer token as 018 Albeno.SeniorCardAPI reads it, from a
// card list it keeps (card number -> status: 1 active, 2 cancelled, 3 excluded; others are unknown).
// Run: StandIns.Services.exe SeniorCard PORT TOKEN [CARD=STATUS ...]
using System;
using System.Collections.Concurrent;
using System.Net;
using Newtonsoft.Json;

namespace StandIns.Services
{
    public class SeniorCard : HttpListenerService
    {
        private readonly string token;
        public ConcurrentDictionary<string, int> Cards { get; } = new ConcurrentDictionary<string, int>();

        public SeniorCard(int port, string token) : base(port)
        {
            this.token = token;
            Start();
        }

        protected override void Answer(HttpListenerContext context)
        {
            if (context.Request.Headers["Authorization"] != "Bearer " + token)
            {
                Reply(context, 401, "text/plain", "");
                return;
            }
            var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            var card = segments[segments.Length - 1];
            object body = Cards.TryGetValue(card, out int status)
                ? new { status = new { code = "SUCCESS", message = "OK" }, payload = new { cardNumber = card, status } }
                : (object)new { status = new { code = "BENEFICIARY_CARD_MISSING", message = "Card " + card + " is not known" }, payload = (object)null };
            Reply(context, 200, "application/json", JsonConvert.SerializeObject(body));
        }

        public static int Run(string[] args)
        {
            var service = new SeniorCard(int.Parse(args[0]), args[1]);
            TakeCards(service.Cards, args, 2, int.Parse);
            return Host(service, "senior card service");
        }
    }
}
