// Stand-in for the e-receipt (virtual receipt) web service, not part of the product: takes the POST that
// 035 VR_API's RequestPost sends (a JSON array of documents, each with its PDF as base64 in document_file),
// checks that each PDF decodes, and answers {status, transactions: [{document_id, transaction_id,
// transaction_flag}]} with flag 0 (accepted, with a new transaction id), 2 (content error) or 3 (already there).
// With a token set, a request without "Authorization: Bearer TOKEN" gets 401.
// Run: StandIns.Services.exe EReceipt PORT [TOKEN]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns.Services
{
    public class EReceipt : HttpListenerService
    {
        private readonly string token;
        private int lastTransaction;

        /// <summary>The PDFs accepted so far, by document_id.</summary>
        public ConcurrentDictionary<string, byte[]> Documents { get; } = new ConcurrentDictionary<string, byte[]>();

        public EReceipt(int port, string token) : base(port)
        {
            this.token = token;
            Start();
        }

        protected override void Answer(HttpListenerContext context)
        {
            if (!string.IsNullOrEmpty(token) && context.Request.Headers["Authorization"] != "Bearer " + token)
            {
                Reply(context, 401, "text/plain", "");
                return;
            }
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            object answer;
            try
            {
                var transactions = new List<object>();
                foreach (JObject document in JArray.Parse(body))
                    transactions.Add(Take(document));
                answer = new { status = "OK", transactions };
            }
            catch (JsonException ex)
            {
                answer = new { status = "Request is not a JSON array of documents: " + ex.Message, transactions = new object[0] };
            }
            Reply(context, 200, "application/json", JsonConvert.SerializeObject(answer));
        }

        private object Take(JObject document)
        {
            string id = (string)document["document_id"];
            byte[] pdf = null;
            try
            {
                if ((string)document["document_file"]?["encoding"] == "base64")
                    pdf = Convert.FromBase64String((string)document["document_file"]["data"]);
            }
            catch (FormatException)
            {
            }
            if (string.IsNullOrEmpty(id) || pdf == null || pdf.Length < 5 || Encoding.ASCII.GetString(pdf, 0, 5) != "%PDF-")
                return new { document_id = id, transaction_id = (string)null, transaction_flag = 2 };
            if (!Documents.TryAdd(id, pdf))
                return new { document_id = id, transaction_id = (string)null, transaction_flag = 3 };
            return new { document_id = id, transaction_id = Interlocked.Increment(ref lastTransaction).ToString(), transaction_flag = 0 };
        }

        public static int Run(string[] args)
        {
            return Host(new EReceipt(int.Parse(args[0]), args.Length > 1 ? args[1] : null), "EReceipt");
        }
    }
}
