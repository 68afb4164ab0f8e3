using System.Xml.Serialization;

namespace PririDex
{
    /// <summary>
    /// Layout of DratetiaConfig.xml; element names must match these property names exactly for
    /// XmlSerializer to fill them.
    /// </summary>
    [XmlRoot("Configuration")]
    public class DratetiaConfiguration
    {
        public DratetiaLAN LAN { get; set; }
        public DratetiaTimeOut TimeOut { get; set; }
        public DratetiaProtocolV1 ProtocolV1 { get; set; }
        public DratetiaInputV2 InputV2 { get; set; }
    }

    [XmlRoot("LAN")]
    public class DratetiaLAN
    {
        public string IP_address { get; set; }
        public int Port { get; set; }
    }

    [XmlRoot("TimeOut")]
    public class DratetiaTimeOut
    {
        /// <summary>
        /// Function_timeout and Connect_timeout hold whole numbers; the values are not checked
        /// here.
        /// </summary>
        public int Function_timeout { get; set; }
        public int Connect_timeout { get; set; }
    }

    [XmlRoot("ProtocolV1")]
    public class DratetiaProtocolV1
    {
        /// <summary>
        /// Verbose logging to create more comprehensive logs
        /// </summary>
        public bool VerboseLogging { get; set; }

        /// <summary>
        /// If an automatic reversal operation is interrupted, attempt to resolve the transaction after POS restart
        /// </summary>
        public bool ResolveWaitingConfirmation { get; set; }

        /// <summary>
        /// Delayed transaction confirmation has been postponed until the next transaction sales process.
        /// </summary>
        public bool AllowResolvingDuringTransaction { get; set; }

        /// <summary>
        /// To enhance concurrency a TCP connection is not opened and closed with every POS–Dratetia communication
        /// </summary>
        public bool HoldConnectionOpened { get; set; }
    }

    [XmlRoot("InputV2")]
    public class DratetiaInputV2
    {
        /// <summary>
        /// ISO 639-1 codes for the user interface. The aAuto values is the card language.
        /// Examples: en, de, hr, Auto (dynamic on card)
        /// </summary>
        public string Language { get; set; }
    }
}
