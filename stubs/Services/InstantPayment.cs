// Stand-in for the instant payment (QR code) service, not part of the product: the XML over HTTP
// that 034 InstantPaymentHelperUtil.InstantPaymentHelper sends to the base address in static item 6576.
//   POST instantPayment  <instant_payment_req>: approves (resp_code 00) a positive amount with a QR code
//                        and gives the payment a credit transfer id; else 01
//   POST reversal        <reversal_req>: reverses that payment (00), or 03 when there is none
//   POST statusCheck     <status_check_req>: 00 and the payment's id while it stands, 01 once it is
//                        reversed, 03 when there is none
// A payment is known by terminal, merchant, register, date and transaction id, as the requests name it.
// Run: StandIns.Services.exe InstantPayment PORT
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace StandIns.Services
{
    public class InstantPayment : HttpListenerService
    {
        private class Payment
        {
            public string Id, Amount;
            public bool Reversed;
        }

        private readonly Dictionary<string, Payment> payments = new Dictionary<string, Payment>();
        private int lastId;

        public InstantPayment(int port) : base(port)
        {
            Start();
        }

        protected override void Answer(HttpListenerContext context)
        {
            XElement answer = Answer(XDocument.Load(context.Request.InputStream).Root);
            Reply(context, 200, "application/xml", new XDeclaration("1.0", "UTF-8", null) + answer.ToString());
        }

        private XElement Answer(XElement request)
        {
            string key = string.Join("|", new[] { "tid", "mid", "ecr_id", "date", "tran_id" }.Select(n => (string)request.Element(n)));
            payments.TryGetValue(key, out var payment);
            string code, error = "";
            switch (request.Name.LocalName)
            {
                case "instant_payment_req":
                    bool valid = decimal.TryParse((string)request.Element("amount"), NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) && amount > 0
                        && !string.IsNullOrWhiteSpace((string)request.Element("qr_code"));
                    if (valid) payments[key] = payment = new Payment { Id = "CT" + (++lastId).ToString("D8"), Amount = (string)request.Element("amount") };
                    code = valid ? "00" : "01";
                    if (!valid) error = "Neispravan iznos ili QR kod";
                    break;
                case "reversal_req":
                    code = payment == null || payment.Reversed ? "03" : "00";
                    if (payment != null) payment.Reversed = true;
                    break;
                default:
                    code = payment == null ? "03" : payment.Reversed ? "01" : "00";
                    break;
            }
            var answer = new XElement(request.Name.LocalName.Replace("_req", "_resp"), request.Elements().Where(e => e.Name != "qr_code"));
            answer.Add(new XElement("resp_code", code), new XElement("creditTransferIdentificator", payment == null ? "" : payment.Id), new XElement("error_message", error));
            return answer;
        }

        public static int Run(string[] args)
        {
            return Host(new InstantPayment(int.Parse(args[0])), "Instant payment service");
        }
    }
}
