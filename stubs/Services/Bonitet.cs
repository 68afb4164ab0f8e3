// Stand-in for the Bonitet credit service (the SOAP service albeno.wpos.server/service.asmx at the
// static item IpWebServiceBonitet that the till's WebServiceBonitet client calls), not part of the
// product. It keeps partners (credit limit, credit days, a blocked flag) and the documents held
// against them. TicketV3 answers a partner's standing from those: the limit, what is held (Debit),
// what is left (Credit), the share used (Percent), blocked when the partner is blocked or nothing is
// left, and the held documents as Currents. Hold records a document's amount against the partner.
// An unknown partner gets a SOAP fault.
// Start: StandIns.Services.exe Bonitet [port] [partners.json]   (port 7150 by default; the partners
// file is a JSON array of {Ptr, Limit, Days, Blocked}).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace StandIns.Services
{
    public class Bonitet : HttpListenerService
    {
        const string Ns = "http://pos-vendor.example/albeno.wpos.server/";
        static readonly XNamespace X = Ns;
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        public class Partner
        {
            public int Ptr;
            public decimal Limit;
            public int Days;
            public bool Blocked;
        }

        class Held
        {
            public int Partner;
            public int Ptr;
            public string Number;
            public decimal Amount;
        }

        readonly List<Partner> partners;
        readonly List<Held> held = new List<Held>();

        public Bonitet(int port, IEnumerable<Partner> partners) : base(port)
        {
            this.partners = partners.ToList();
            Start();
        }

        public static int Run(string[] args)
        {
            var partners = args.Length > 1 ? JsonConvert.DeserializeObject<List<Partner>>(File.ReadAllText(args[1])) : new List<Partner>();
            return Host(new Bonitet(args.Length > 0 ? int.Parse(args[0]) : 7150, partners), "Bonitet");
        }

        protected override void Answer(HttpListenerContext context)
        {
            if (context.Request.HttpMethod == "GET")
            {
                Reply(context, 200, "text/plain", "Bonitet stand-in");
                return;
            }
            XElement call = XDocument.Load(context.Request.InputStream).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
            Func<string, string> arg = name => call.Elements().Where(e => e.Name.LocalName == name).Select(e => e.Value).FirstOrDefault();
            int ptr;
            Partner partner = int.TryParse(arg("partner"), out ptr) ? partners.FirstOrDefault(p => p.Ptr == ptr) : null;
            if (partner == null)
            {
                Reply(context, 500, "text/xml", Envelope(new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Unknown partner " + arg("partner")))));
                return;
            }
            switch (call.Name.LocalName)
            {
                case "TicketV3":
                    Reply(context, 200, "text/xml", Envelope(new XElement(X + "TicketV3Response", new XElement(X + "TicketV3Result", Ticket(partner)))));
                    return;
                case "Hold":
                    held.Add(new Held
                    {
                        Partner = partner.Ptr,
                        Ptr = int.Parse(arg("ptr"), CultureInfo.InvariantCulture),
                        Number = arg("number"),
                        Amount = decimal.Parse(arg("hold"), CultureInfo.InvariantCulture)
                    });
                    Reply(context, 200, "text/xml", Envelope(new XElement(X + "HoldResponse")));
                    return;
                default:
                    Reply(context, 500, "text/xml", Envelope(new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Unknown operation " + call.Name.LocalName))));
                    return;
            }
        }

        IEnumerable<XElement> Ticket(Partner partner)
        {
            var documents = held.Where(h => h.Partner == partner.Ptr).ToList();
            decimal debit = documents.Sum(h => h.Amount);
            decimal credit = Math.Max(0, partner.Limit - debit);
            var inv = CultureInfo.InvariantCulture;
            yield return new XElement(X + "Currents", documents.Select(h => new XElement(X + "Current",
                new XElement(X + "Count", partner.Days), new XElement(X + "Id", h.Ptr), new XElement(X + "Name", h.Number), new XElement(X + "Ptr", partner.Ptr))));
            yield return new XElement(X + "Ticket",
                new XElement(X + "Date", DateTime.Now.ToString(CultureInfo.CurrentCulture)),
                new XElement(X + "Block", (partner.Blocked || credit == 0) ? "true" : "false"),
                new XElement(X + "Credit", credit.ToString(CultureInfo.CurrentCulture)),
                new XElement(X + "Debit", debit.ToString(CultureInfo.CurrentCulture)),
                new XElement(X + "Limit", partner.Limit.ToString(CultureInfo.CurrentCulture)),
                new XElement(X + "Percent", (partner.Limit == 0 ? 100m : Math.Round(debit * 100m / partner.Limit, 2)).ToString(CultureInfo.CurrentCulture)),
                new XElement(X + "BlockType", partner.Blocked ? 1 : credit == 0 ? 2 : 0),
                new XElement(X + "BlockDescription", partner.Blocked ? "Partner blokiran" : credit == 0 ? "Limit iskorišćen" : string.Empty),
                new XElement(X + "AuxilaryData_1", partner.Days.ToString(inv)));
        }

        static string Envelope(XElement body)
        {
            return new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body))).ToString();
        }
    }
}
