// Stand-in for the Montenegro e-fiscalization signing service (the SOAP service behind contract
// IIISService that ZenmeZa.AlbenoFiscalHelper calls over BasicHttpBinding), not part of the product.
// A plain HttpListener reads the SOAP envelope and answers RegisterENU (TCR code), RegisterCashDeposit
// (FCDC) and RegisterInvoice (IKOF as an MD5 of the invoice's fields, JIKR as a GUID made from a
// hash, a verification URL and a counter). An invoice before the day's cash deposit (DEP, not a
// withdrawal) of its TCR is refused, as the real service does. Any other operation gets a SOAP fault.
// Start: StandIns.Services.exe FiscalServiceMne [port]   (port 7110 by default; the till's service
// path is then http://127.0.0.1:7110/IISService.svc)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace StandIns.Services
{
    public class FiscalServiceMne : HttpListenerService
    {
        readonly HashSet<string> deposits = new HashSet<string>();
        int counter;

        public FiscalServiceMne(int port) : base(port)
        {
            Start();
        }

        public static int Run(string[] args)
        {
            return Host(new FiscalServiceMne(args.Length > 0 ? int.Parse(args[0]) : 7110), "Montenegro fiscal service");
        }

        // Data-contract member names of the request types: "cashAmtField" and
        // "_x003C_CashAmt_x003E_k__BackingField" both read as "cashamt".
        static string Name(XElement e)
        {
            string n = Regex.Replace(e.Name.LocalName, "^_x003C_(.*)_x003E_k__BackingField$", "$1");
            return (n.EndsWith("Field") ? n.Substring(0, n.Length - 5) : n).ToLowerInvariant();
        }

        static string Value(XElement parent, params string[] path)
        {
            foreach (string p in path)
                parent = parent == null ? null : parent.Elements().FirstOrDefault(e => Name(e) == p.ToLowerInvariant());
            return parent == null ? null : parent.Value;
        }

        protected override void Answer(HttpListenerContext context)
        {
            if (context.Request.HttpMethod == "GET")
            {
                Reply(context, 200, "text/plain", "IIISService stand-in");
                return;
            }
            string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
            string operation = action.Substring(action.LastIndexOf('/') + 1);
            XElement call = XDocument.Load(context.Request.InputStream).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
            XElement req = call.Elements().FirstOrDefault(e => e.Name.LocalName == "req");
            var result = new List<KeyValuePair<string, string>>();
            counter++;
            if (operation == "RegisterENU")
                result.Add(Pair("TCRCode", Code(Value(req, "TCR", "TCRIntID") + Value(req, "TCR", "BusinUnitCode"))));
            else if (operation == "RegisterCashDeposit")
            {
                string tcr = Value(req, "CashDeposit", "TCRCode");
                // The day's initial deposit is a deposit (DEP); a withdrawal (WIT) registers none.
                if (Value(req, "CashDeposit", "Operation") == "DEP")
                    deposits.Add(tcr + "|" + DateTime.Parse(Value(req, "CashDeposit", "ChangeDateTime")).Date.ToString("yyyy-MM-dd"));
                result.Add(Pair("FCDC", Guid(tcr + Value(req, "CashDeposit", "CashAmt") + counter)));
            }
            else if (operation == "RegisterInvoice")
            {
                XElement invoice = req.Elements().First(e => Name(e) == "invoice");
                string tcr = Value(invoice, "TCRCode");
                DateTime issued = DateTime.Parse(Value(invoice, "IssueDateTime"));
                if (!deposits.Contains(tcr + "|" + issued.Date.ToString("yyyy-MM-dd")))
                {
                    result.Add(Pair("ErrorCode", "11"));
                    result.Add(Pair("ErrorMessage", "Initial Cash Deposit must be registered before invoice fiscalization"));
                    result.Add(Pair("httpStatusCode", "InternalServerError"));
                }
                else
                {
                    string tin = Value(invoice, "Seller", "IDNum"), total = decimal.Parse(Value(invoice, "TotPrice"), System.Globalization.CultureInfo.InvariantCulture).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
                    string ikof = Code(string.Join("|", tin, issued.ToString("yyyy-MM-ddTHH:mm:sszzz"), Value(invoice, "InvOrdNum"), Value(invoice, "BusinUnitCode"), tcr, Value(invoice, "SoftCode"), total));
                    result.Add(Pair("IKOF", ikof));
                    result.Add(Pair("JIKR", Guid(ikof + counter)));
                    result.Add(Pair("Url", "http://127.0.0.1:" + Port + "/ic/#/verify?iic=" + ikof + "&tin=" + tin + "&crtd=" + Uri.EscapeDataString(issued.ToString("yyyy-MM-ddTHH:mm:sszzz")) + "&ord=" + Value(invoice, "InvOrdNum") + "&bu=" + Value(invoice, "BusinUnitCode") + "&cr=" + tcr + "&sw=" + Value(invoice, "SoftCode") + "&prc=" + total));
                    result.Add(Pair("Value", counter.ToString()));
                }
            }
            else
            {
                Reply(context, 500, "text/xml", Fault("Operation not served by the stand-in: " + operation));
                return;
            }
            Reply(context, 200, "text/xml", Envelope(operation, result));
        }

        static KeyValuePair<string, string> Pair(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }

        static string Code(string text)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
        }

        static string Guid(string text)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).ToString();
        }

        // The result as the data contract serializer writes OperationResult*: base class members
        // first (ErrorCode, ErrorMessage, Value, httpStatusCode), then the derived ones, each in
        // ordinal order.
        static string Envelope(string operation, List<KeyValuePair<string, string>> members)
        {
            string[] baseMembers = { "ErrorCode", "ErrorMessage", "Value", "httpStatusCode" };
            var ordered = members.Where(m => baseMembers.Contains(m.Key)).OrderBy(m => Array.IndexOf(baseMembers, m.Key))
                .Concat(members.Where(m => !baseMembers.Contains(m.Key)).OrderBy(m => m.Key, StringComparer.Ordinal));
            XNamespace s = "http://schemas.xmlsoap.org/soap/envelope/", t = "http://tempuri.org/", a = "http://schemas.datacontract.org/2004/07/Albeno.Fiscal";
            return new XElement(s + "Envelope", new XAttribute(XNamespace.Xmlns + "s", s.NamespaceName),
                new XElement(s + "Body",
                    new XElement(t + (operation + "Response"),
                        new XElement(t + (operation + "Result"), new XAttribute(XNamespace.Xmlns + "a", a.NamespaceName),
                            ordered.Select(m => new XElement(a + m.Key, m.Value)))))).ToString(SaveOptions.DisableFormatting);
        }

        static string Fault(string message)
        {
            return "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault><faultcode>s:Server</faultcode><faultstring>"
                + System.Security.SecurityElement.Escape(message) + "</faultstring></s:Fault></s:Body></s:Envelope>";
        }
    }
}
