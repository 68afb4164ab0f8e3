/*
 * Loads the ECR connection, timeout, logging and encoding settings into static fields once, the
 * first time the class is used. The static constructor picks a format from EcrPort.DLLVersion. One
 * format is an XML file read by XPath through readDataFromXML. The other is a key=value text file
 * parsed line by line through processLine. Both files are taken from the directory of the
 * executing assembly. Any field that no file sets keeps its type default, except
 * waitForAckTimeout, which starts at 3000.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;

namespace ECR
{
    public class Configuration
    {
        /// <summary>
        /// prodKey and prodKeyE are both filled from the Prod_keyE entry in either file format, and
        /// prodKeyW comes from Prod_keyW.
        /// </summary>
        public static string prodKey;
        public static string prodKeyE;
        public static string prodKeyW;
        public static string amountCurrency;
        public static string portName;
        public static int baudRate;
        public static int dataBits;
        public static int stopBits;
        public static string parity;
        public static string ipaddress;
        public static int retryTimeout;
        public static int functionTimeout;
        public static int waitForAckTimeout;
        public static bool enableLogging;
        public static bool detailedLogging;
        public static bool sendRespMessage13;
        public static string posMessageEncoding;
        /// <summary>
        /// The static constructor sets this to true when the chosen configuration file existed and
        /// was read, and to false when the file was absent and every field kept its starting value.
        /// </summary>
        public static bool isReadFRomFile = false;


        static Configuration()
        {
            // This is assigned before any file is read so that a WaitForAckTimeout entry can
            // override it; it is the only setting given a non-default starting value.
            waitForAckTimeout = 3000;
            // The version is parsed with the invariant culture so the '.' separator works under
            // any system locale; "2.10" becomes 2.1, and that value and anything numerically
            // higher select the XML file.
            double currentVersion = double.Parse(EcrPort.DLLVersion, System.Globalization.CultureInfo.InvariantCulture);
            if (currentVersion >= 2.10)
            {
                isReadFRomFile = readXmlConfiguration(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\ecrcfg.xml");
            }
            else
            {
                isReadFRomFile = readConfig(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\ecr.cfg");
            }
            
        }

        /// <summary>
        /// Builds the path from the entry assembly's CodeBase URI converted to a local path, so it
        /// names the host program's folder, which need not be the folder the static constructor
        /// reads from.
        /// </summary>
        public static string GetExecutingDirectoryName()
        {
            Uri location = new Uri(Assembly.GetEntryAssembly().GetName().CodeBase);
            return new FileInfo(location.LocalPath).Directory.FullName;
        }

        /// <summary>
        /// Returns false without touching any field when the file is missing. Each line is offered
        /// to every key in turn, and processLine leaves its target untouched unless the line starts
        /// with that key. A number or bool that fails to parse throws out of the loop and out of
        /// the static constructor.
        /// </summary>
        private static bool readConfig(string cfgFileName)
        {
            if (File.Exists(cfgFileName))
            {
                String line;
                using (StreamReader file = File.OpenText(cfgFileName))
                {
                    while ((line = file.ReadLine()) != null)
                    {
                        // Lines starting with ';' are comments and lines starting with '[' are
                        // section headers, so neither carries a key.
                        if (line.StartsWith(";") || line.StartsWith("["))
                            continue;

                        // This is the scratch target for keys that need parsing; it is only read
                        // after processLine returns 0, so it always holds the value from the
                        // current line.
                        string value = "";

                        processLine(line, "Prod_keyW", ref Configuration.prodKeyW);
                        processLine(line, "Prod_keyE", ref Configuration.prodKeyE);
                        processLine(line, "Prod_keyE", ref Configuration.prodKey);
                        processLine(line, "Amount_currency", ref Configuration.amountCurrency);
                        processLine(line, "Port_name", ref Configuration.portName);
                        if (processLine(line, "Baud_rate", ref value) == 0) Configuration.baudRate = int.Parse(value);
                        if (processLine(line, "Data_bits", ref value) == 0) Configuration.dataBits = int.Parse(value);
                        if (processLine(line, "Stop_bits", ref value) == 0) Configuration.stopBits = int.Parse(value);
                        processLine(line, "Parity", ref Configuration.parity);
                        if (processLine(line, "POS_IP_address", ref value) == 0) Configuration.ipaddress = value;
                        if (processLine(line, "Retry_timeout", ref value) == 0) Configuration.retryTimeout = int.Parse(value);
                        if (processLine(line, "WaitForAckTimeout", ref value) == 0) Configuration.waitForAckTimeout = int.Parse(value);
                        if (processLine(line, "Function_timeout", ref value) == 0) Configuration.functionTimeout = int.Parse(value);
                        if (processLine(line, "Enable_logging", ref value) == 0) Configuration.enableLogging = bool.Parse(value);
                        if (processLine(line, "Detailed_logging", ref value) == 0) Configuration.detailedLogging = bool.Parse(value);
                        if (processLine(line, "Send_RespMessage13", ref value) == 0) Configuration.sendRespMessage13 = bool.Parse(value);
                        if (processLine(line, "pos_message_encoding", ref value) == 0) Configuration.posMessageEncoding = value;
                    }
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Each readDataFromXML call loads and parses the whole file again, so the file is parsed
        /// once per setting read here.
        /// </summary>
        private static bool readXmlConfiguration(string cfgFileName)
        {
            if (File.Exists(cfgFileName))
            {
                // A missing node keeps its default, as in readConfig.
                string value;
                // String settings take whatever readDataFromXML returns, so an absent node leaves
                // them empty; only the numeric and bool settings are guarded by the Length > 0
                // check.
                prodKey = readDataFromXML(cfgFileName, "/Configuration/ProductKey/Prod_keyE");
                prodKeyE = readDataFromXML(cfgFileName, "/Configuration/ProductKey/Prod_keyE");
                prodKeyW = readDataFromXML(cfgFileName, "/Configuration/ProductKey/Prod_keyW");
                amountCurrency = readDataFromXML(cfgFileName, "/Configuration/InputV2/Amount_currency");
                portName = readDataFromXML(cfgFileName, "/Configuration/COMport/Port_name");
                if ((value = readDataFromXML(cfgFileName, "/Configuration/COMport/Baud_rate")).Length > 0) baudRate = int.Parse(value);
                if ((value = readDataFromXML(cfgFileName, "/Configuration/COMport/Data_bits")).Length > 0) dataBits = int.Parse(value);
                if ((value = readDataFromXML(cfgFileName, "/Configuration/COMport/Stop_bits")).Length > 0) stopBits = int.Parse(value);
                parity = readDataFromXML(cfgFileName, "/Configuration/COMport/Parity");
                ipaddress = readDataFromXML(cfgFileName, "/Configuration/LAN/POS_IP_address");
                if ((value = readDataFromXML(cfgFileName, "/Configuration/TimeOut/Retry_timeout")).Length > 0) retryTimeout = int.Parse(value);
                if ((value = readDataFromXML(cfgFileName, "/Configuration/TimeOut/WaitForAckTimeout")).Length > 0) waitForAckTimeout = int.Parse(value);
                if ((value = readDataFromXML(cfgFileName, "/Configuration/TimeOut/Function_timeout")).Length > 0) functionTimeout = int.Parse(value);
                if ((value = readDataFromXML(cfgFileName, "/Configuration/Log/Enable_logging")).Length > 0) enableLogging = bool.Parse(value);
                if ((value = readDataFromXML(cfgFileName, "/Configuration/Log/Detailed_logging")).Length > 0) detailedLogging = bool.Parse(value);
                if ((value = readDataFromXML(cfgFileName, "/Configuration/ProtocolV1/Send_RespMessage13")).Length > 0) sendRespMessage13 = bool.Parse(value);
                posMessageEncoding = readDataFromXML(cfgFileName, "/Configuration/Encoding/Pos_Message_Encoding");
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns 0 and writes value only when line starts with propertyName; otherwise it returns
        /// 1 and leaves value unchanged. Example: for "Baud_rate = 9600 ; speed", the key is
        /// removed, the '=' becomes a space, everything from ';' is cut and the rest is trimmed,
        /// giving "9600". Because every '=' is replaced and the text is cut at the first ';', a
        /// value can contain neither character. Matching is a plain prefix test.
        /// </summary>
        private static int processLine(string line, string propertyName, ref string value)
        {
            try
            {
                int startPointer = propertyName.Length;
                if (line.StartsWith(propertyName))
                {
                    line = line.Remove(0, startPointer);
                    line = line.Replace('=', ' ');
                    int temp = line.IndexOf(';');
                    int len = line.Length;
                    if (temp != -1)
                        line = line.Remove(temp, len - temp);

                    line = line.Trim();

                    // Turns the two-character escape backslash-n into a real newline, so a
                    // multi-line value can be written on one line.
                    line = line.Replace("\\n", "\n");

                    value = line;
                    return 0;
                }
                return 1;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// Returns the inner text of the node at the absolute XPath singleNode, or an empty string
        /// on any failure. Failures include a missing file, malformed XML, or no matching node,
        /// where reading InnerText from null throws and is caught.
        /// </summary>
        private static string readDataFromXML(string filename, string singleNode)
        {
            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filename);
                System.Xml.XmlNode xnl = xmlDoc.DocumentElement.SelectSingleNode(singleNode);
                return xnl.InnerText;
            }
            catch (Exception)
            {
                return "";
            }

        }

        /// <summary>
        /// Replaces the text of one node in a file beside the executing assembly and saves the file
        /// in place. Unlike readDataFromXML it catches nothing, so a missing file or node throws to
        /// the caller.
        /// </summary>
        private static void changeDataInXML(string filename, string singleNode, string nodeData)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/" + filename);
            System.Xml.XmlNode xnl = xmlDoc.DocumentElement.SelectSingleNode(singleNode);
            xnl.InnerText = nodeData; ;

            xmlDoc.Save(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/" + filename);
        }

        /// <summary>
        /// Creates or overwrites ecrcfg.xml beside the executing assembly with an indented document
        /// holding a Settings element and three child strings; Close releases the file handle
        /// afterwards.
        /// </summary>
        private static void makeSetupXMLfile()
        {
            System.Xml.XmlWriterSettings ss = new System.Xml.XmlWriterSettings();
            ss.Indent = true;

            System.Xml.XmlWriter w = System.Xml.XmlWriter.Create(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/ecrcfg.xml", ss);
            w.WriteStartDocument();
            w.WriteComment("This file is generated by the Syvafen Ecr Dll");
            w.WriteStartElement("Settings");
            w.WriteElementString("Hostname", "localhost");
            w.WriteElementString("Username", "root");
            w.WriteElementString("Password", "root");
            w.WriteEndElement();
            w.WriteEndDocument();
            w.Flush();
            w.Close();
        }


    }

}
