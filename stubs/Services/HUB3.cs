// Stand-in for the HUB3 utility bill payment host, not part of the product: takes the TLS connections of
// 027's UtilityBillPayment.UBP (the till's UBP server, static item EnableUtilityBillPayment = address:port) with
// the certificate hub3/hub3.pfx (CN and IP 127.0.0.1). The till checks it as it checks any server, so a run trusts it
// through Mono's store in hub3/.mono (XDG_CONFIG_HOME=stubs/Services/hub3). Each request is one XML document
// <hub><provjera|izvrsenje|storno_sesije|storno_naloga|echo>...; the answers follow from the requests: an order is
// checked (amount above 0, an 18-digit account) and kept under its session's ZID with its fee (1 % of the amount,
// at least 30.00 and at most 300.00); a session is authorized when its count and total are those of its checked
// orders; a void forgets orders. Any other request gets an <error>.
// Run: StandIns.Services.exe HUB3 [PORT]   (default 5161; prints each request's kind and ZID)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace StandIns.Services
{
    public class HUB3 : IDisposable
    {
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        // The checked orders of each session (ZID): order number → amount in hundredths.
        private readonly Dictionary<string, Dictionary<string, long>> sessions = new Dictionary<string, Dictionary<string, long>>();
        public int Port { get; }

        public HUB3(int port)
        {
            certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hub3", "hub3.pfx"), string.Empty);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
                try
                {
                    using (client)
                    using (var ssl = new SslStream(client.GetStream(), false))
                    {
                        ssl.AuthenticateAsServer(certificate);
                        var received = new MemoryStream();
                        var buffer = new byte[4096];
                        XDocument request = null;
                        int read;
                        while (request == null && (read = ssl.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            received.Write(buffer, 0, read);
                            try { request = XDocument.Load(new MemoryStream(received.ToArray())); } catch (XmlException) { }
                        }
                        if (request == null) continue;
                        XElement answer = Answer(request.Root.Elements().First());
                        Encoding encoding = Encoding.GetEncoding(request.Declaration?.Encoding ?? "UTF-8");
                        var reply = new XDocument(new XDeclaration("1.0", encoding.WebName, null), new XElement("hub", answer));
                        byte[] bytes = encoding.GetBytes(reply.Declaration + reply.ToString(SaveOptions.DisableFormatting));
                        ssl.Write(bytes);
                        ssl.Flush();
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("HUB3: " + e.Message);
                }
            }
        }

        private XElement Answer(XElement message)
        {
            string kind = message.Name.LocalName, zid = (string)message.Element("ZID") ?? string.Empty;
            Console.WriteLine(kind + " " + zid);
            lock (sessions)
            {
                if (!sessions.TryGetValue(zid, out var orders)) sessions[zid] = orders = new Dictionary<string, long>();
                switch (kind)
                {
                    case "provjera":
                        long amount;
                        string number = (string)message.Element("redni_broj"), account = (string)message.Element("racun_odobrenja") ?? string.Empty;
                        if (zid.Length == 0 || !long.TryParse((string)message.Element("iznos"), out amount) || amount <= 0)
                            return Reply(kind, zid, number, "101", "Neispravan iznos");
                        if (account.Length != 18 || !account.All(char.IsDigit))
                            return Reply(kind, zid, number, "102", "Neispravan racun primaoca");
                        orders[number] = amount;
                        long fee = Math.Min(Math.Max(amount / 100, 3000), 30000);
                        return Reply(kind, zid, number, "000", "Nalog ispravan: " + (string)message.Element("naziv_primatelja"),
                            new XElement("naknada", fee.ToString("D15")), new XElement("naknada_kartice", "000000000000000"));
                    case "izvrsenje":
                        string count = (string)message.Element("komada_naloga"), total = (string)message.Element("iznos_naloga");
                        if (orders.Count == 0 || count != orders.Count.ToString() || total != orders.Values.Sum().ToString("D15"))
                            return Reply(kind, zid, null, "201", "Sesija se ne slaze sa proverenim nalozima");
                        return Reply(kind, zid, null, "000", "Sesija izvrsena", new XElement("referentna_oznaka", "R" + zid.Substring(Math.Max(0, zid.Length - 9))),
                            new XElement("komada_naloga", count), new XElement("iznos_naloga", total));
                    case "storno_naloga":
                        string voided = (string)message.Element("redni_broj");
                        return orders.Remove(voided) ? Reply(kind, zid, voided, "000", "Nalog storniran") : Reply(kind, zid, voided, "301", "Nalog nije proveren");
                    case "storno_sesije":
                        orders.Clear();
                        return Reply(kind, zid, null, "000", "Sesija stornirana");
                    case "echo":
                        return Reply(kind, zid, null, "000", "Echo");
                    default:
                        return Reply("error", zid, null, "999", "Nepoznata poruka " + kind);
                }
            }
        }

        private static XElement Reply(string kind, string zid, string number, string code, string description, params XElement[] more)
        {
            var reply = new XElement(kind, new XElement("ZID", zid));
            if (number != null) reply.Add(new XElement("redni_broj", number));
            reply.Add(new XElement("response_code", code), new XElement("opis", description), more);
            return reply;
        }

        public void Dispose()
        {
            listener.Stop();
        }

        public static int Run(string[] args)
        {
            using (var hub3 = new HUB3(args.Length > 0 ? int.Parse(args[0]) : 5161))
            {
                Console.WriteLine("HUB3 stand-in on 127.0.0.1:" + hub3.Port);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
