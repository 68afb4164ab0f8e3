// Stand-in for the EpSignal agent web service (EpSignalAgentWebServer/EpSignalAgentService.asmx on
// the central server, which the till's WebService reaches through WsProxy), not part of the product.
// It describes itself at ?WSDL, as an ASMX service does, so that WsProxy can build its client, and
// runs what it is sent against the SQL Server stand-in: SignalAgentWeb_IzvrsiKlasicnuSelectProceduru
// and SignalAgentWeb_IzvrsiKlasicnuProceduru call the named procedure in the named database with the
// (name, value) pairs, SignalAgentWeb_IzvrsiScalar runs an SQL text. The answer is the gzip DataSet XML
// (with schema) the till unpacks with WsProxyHelper: first a status table (PoslataGreska, RetValue),
// then the procedure's result sets.
// Start: StandIns.Services.exe EpSignalAgent [port] [sql-port]   (ports 7130 and 1433 by default)
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace StandIns.Services
{
    public class EpSignalAgent : HttpListenerService
    {
        const string Ns = "http://tempuri.org/";
        static readonly XNamespace X = Ns;
        static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        static readonly string[] ProcedureParameters = { "catalog:s:string", "parameters:tns:ArrayOfArrayOfAnyType", "tables:tns:ArrayOfAnyType", "tableNames:tns:ArrayOfArrayOfAnyType", "procedure:s:string", "connection:s:string", "file:s:string", "select:s:boolean" };
        static readonly string[] ScalarParameters = { "catalog:s:string", "text:s:string", "connection:s:string", "file:s:string" };

        readonly int sqlPort;

        public EpSignalAgent(int port, int sqlPort) : base(port)
        {
            this.sqlPort = sqlPort;
            Start();
        }

        public static int Run(string[] args)
        {
            return Host(new EpSignalAgent(args.Length > 0 ? int.Parse(args[0]) : 7130, args.Length > 1 ? int.Parse(args[1]) : 1433), "EpSignal agent");
        }

        protected override void Answer(HttpListenerContext context)
        {
            if (context.Request.HttpMethod == "GET")
            {
                Reply(context, 200, "text/xml", Wsdl(context.Request.Url.GetLeftPart(UriPartial.Path)));
                return;
            }
            XElement call = XDocument.Load(context.Request.InputStream).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
            string operation = call.Name.LocalName;
            Func<string, XElement> arg = name => call.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            byte[] answer;
            switch (operation)
            {
                case "SignalAgentWeb_IzvrsiKlasicnuSelectProceduru":
                case "SignalAgentWeb_IzvrsiKlasicnuProceduru":
                    answer = Procedure(Text(arg("catalog")), Text(arg("procedure")), Pairs(arg("parameters")));
                    break;
                case "SignalAgentWeb_IzvrsiScalar":
                    answer = Scalar(Text(arg("catalog")), Text(arg("text")));
                    break;
                default:
                    XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
                    Reply(context, 500, "text/xml", Envelope(new XElement(soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Unknown operation " + operation))));
                    return;
            }
            Reply(context, 200, "text/xml", Envelope(new XElement(X + (operation + "Response"), new XElement(X + (operation + "Result"), Convert.ToBase64String(answer)))));
        }

        static string Text(XElement e)
        {
            return e == null || e.Attribute(Xsi + "nil") != null ? null : e.Value;
        }

        // <parameters><ArrayOfAnyType><anyType xsi:type="xsd:string">@name</anyType><anyType xsi:type="xsd:int">1</anyType>...
        static List<KeyValuePair<string, object>> Pairs(XElement parameters)
        {
            var pairs = new List<KeyValuePair<string, object>>();
            if (parameters == null)
                return pairs;
            foreach (XElement pair in parameters.Elements())
            {
                XElement[] cells = pair.Elements().ToArray();
                if (cells.Length >= 2)
                    pairs.Add(new KeyValuePair<string, object>(cells[0].Value, Typed(cells[1])));
            }
            return pairs;
        }

        static object Typed(XElement cell)
        {
            if (cell.Attribute(Xsi + "nil") != null)
                return DBNull.Value;
            string type = (string)cell.Attribute(Xsi + "type") ?? "string";
            string value = cell.Value;
            switch (type.Substring(type.IndexOf(':') + 1))
            {
                case "int": return int.Parse(value, CultureInfo.InvariantCulture);
                case "short": return short.Parse(value, CultureInfo.InvariantCulture);
                case "long": return long.Parse(value, CultureInfo.InvariantCulture);
                case "unsignedByte": return byte.Parse(value, CultureInfo.InvariantCulture);
                case "boolean": return value == "true" || value == "1";
                case "decimal": return decimal.Parse(value, CultureInfo.InvariantCulture);
                case "double": return double.Parse(value, CultureInfo.InvariantCulture);
                case "dateTime": return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case "guid": return Guid.Parse(value);
                default: return value;
            }
        }

        SqlConnection Connect(string catalog)
        {
            var connection = new SqlConnection("Data Source=127.0.0.1," + sqlPort + ";Initial Catalog=" + (catalog ?? "hubie") + ";User ID=epsignal;Password=epsignal;Pooling=false");
            connection.Open();
            return connection;
        }

        byte[] Procedure(string catalog, string procedure, List<KeyValuePair<string, object>> pairs)
        {
            var results = new DataSet();
            string error = string.Empty;
            int status = -1;
            try
            {
                using (SqlConnection connection = Connect(catalog))
                {
                    var command = new SqlCommand(procedure, connection) { CommandType = CommandType.StoredProcedure };
                    foreach (var pair in pairs)
                        command.Parameters.AddWithValue(pair.Key.StartsWith("@") ? pair.Key : "@" + pair.Key, pair.Value ?? DBNull.Value);
                    command.Parameters.Add("@RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
                    new SqlDataAdapter(command).Fill(results);
                    status = Convert.ToInt32(command.Parameters["@RETURN_VALUE"].Value ?? 0);
                }
            }
            catch (SqlException e)
            {
                error = e.Message;
            }
            return Pack(error, status, results);
        }

        byte[] Scalar(string catalog, string text)
        {
            var results = new DataSet();
            string error = string.Empty;
            try
            {
                using (SqlConnection connection = Connect(catalog))
                    new SqlDataAdapter(new SqlCommand(text, connection)).Fill(results);
            }
            catch (SqlException e)
            {
                error = e.Message;
            }
            return Pack(error, 0, results);
        }

        // The status table first, then the result sets, as one gzip-compressed DataSet XML with schema.
        static byte[] Pack(string error, int status, DataSet results)
        {
            var packed = new DataSet();
            var head = packed.Tables.Add("T_0");
            head.Columns.Add("PoslataGreska", typeof(string));
            head.Columns.Add("RetValue", typeof(int));
            head.Rows.Add(error, status);
            for (int i = 0; i < results.Tables.Count; i++)
            {
                DataTable table = results.Tables[i].Copy();
                table.TableName = "T_" + (i + 1);
                packed.Tables.Add(table);
            }
            using (var stream = new MemoryStream())
            {
                using (var zip = new GZipStream(stream, CompressionMode.Compress))
                    packed.WriteXml(zip, XmlWriteMode.WriteSchema);
                return stream.ToArray();
            }
        }

        static string Envelope(XElement body)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            return new XDocument(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", body))).ToString();
        }

        // The service's description, in the form an ASMX service gives, for the operations above.
        static string Wsdl(string address)
        {
            XNamespace w = "http://schemas.xmlsoap.org/wsdl/", s = "http://www.w3.org/2001/XMLSchema", soap = "http://schemas.xmlsoap.org/wsdl/soap/";
            var schema = new XElement(s + "schema", new XAttribute("elementFormDefault", "qualified"), new XAttribute("targetNamespace", Ns),
                new XElement(s + "complexType", new XAttribute("name", "ArrayOfAnyType"), new XElement(s + "sequence",
                    new XElement(s + "element", new XAttribute("minOccurs", 0), new XAttribute("maxOccurs", "unbounded"), new XAttribute("name", "anyType"), new XAttribute("nillable", true)))),
                new XElement(s + "complexType", new XAttribute("name", "ArrayOfArrayOfAnyType"), new XElement(s + "sequence",
                    new XElement(s + "element", new XAttribute("minOccurs", 0), new XAttribute("maxOccurs", "unbounded"), new XAttribute("name", "ArrayOfAnyType"), new XAttribute("nillable", true), new XAttribute("type", "tns:ArrayOfAnyType")))));
            var definitions = new XElement(w + "definitions", new XAttribute("targetNamespace", Ns),
                new XAttribute(XNamespace.Xmlns + "wsdl", w), new XAttribute(XNamespace.Xmlns + "s", s), new XAttribute(XNamespace.Xmlns + "soap", soap), new XAttribute(XNamespace.Xmlns + "tns", Ns),
                new XElement(w + "types", schema));
            var operations = new Dictionary<string, string[]>
            {
                { "SignalAgentWeb_IzvrsiKlasicnuSelectProceduru", ProcedureParameters },
                { "SignalAgentWeb_IzvrsiKlasicnuProceduru", ProcedureParameters },
                { "SignalAgentWeb_IzvrsiScalar", ScalarParameters }
            };
            var portType = new XElement(w + "portType", new XAttribute("name", "EpSignalAgentWebServer"));
            var binding = new XElement(w + "binding", new XAttribute("name", "EpSignalAgentWebServer"), new XAttribute("type", "tns:EpSignalAgentWebServer"),
                new XElement(soap + "binding", new XAttribute("transport", "http://schemas.xmlsoap.org/soap/http")));
            foreach (var operation in operations)
            {
                schema.Add(new XElement(s + "element", new XAttribute("name", operation.Key), new XElement(s + "complexType", new XElement(s + "sequence",
                    operation.Value.Select(p => p.Split(':')).Select(p => new XElement(s + "element", new XAttribute("minOccurs", p[2] == "boolean" ? 1 : 0), new XAttribute("maxOccurs", 1), new XAttribute("name", p[0]), new XAttribute("type", p[1] + ":" + p[2])))))));
                schema.Add(new XElement(s + "element", new XAttribute("name", operation.Key + "Response"), new XElement(s + "complexType", new XElement(s + "sequence",
                    new XElement(s + "element", new XAttribute("minOccurs", 0), new XAttribute("maxOccurs", 1), new XAttribute("name", operation.Key + "Result"), new XAttribute("type", "s:base64Binary"))))));
                definitions.Add(new XElement(w + "message", new XAttribute("name", operation.Key + "SoapIn"), new XElement(w + "part", new XAttribute("name", "parameters"), new XAttribute("element", "tns:" + operation.Key))));
                definitions.Add(new XElement(w + "message", new XAttribute("name", operation.Key + "SoapOut"), new XElement(w + "part", new XAttribute("name", "parameters"), new XAttribute("element", "tns:" + operation.Key + "Response"))));
                portType.Add(new XElement(w + "operation", new XAttribute("name", operation.Key),
                    new XElement(w + "input", new XAttribute("message", "tns:" + operation.Key + "SoapIn")), new XElement(w + "output", new XAttribute("message", "tns:" + operation.Key + "SoapOut"))));
                binding.Add(new XElement(w + "operation", new XAttribute("name", operation.Key),
                    new XElement(soap + "operation", new XAttribute("soapAction", Ns + operation.Key), new XAttribute("style", "document")),
                    new XElement(w + "input", new XElement(soap + "body", new XAttribute("use", "literal"))),
                    new XElement(w + "output", new XElement(soap + "body", new XAttribute("use", "literal")))));
            }
            definitions.Add(portType, binding, new XElement(w + "service", new XAttribute("name", "EpSignalAgentWebServer"),
                new XElement(w + "port", new XAttribute("name", "EpSignalAgentWebServer"), new XAttribute("binding", "tns:EpSignalAgentWebServer"),
                    new XElement(soap + "address", new XAttribute("location", address)))));
            return new XDocument(definitions).ToString();
        }
    }
}
