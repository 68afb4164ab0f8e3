using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    /// <summary>
    /// Konfiguraciona informacija za fiskalizaciju
    /// </summary>
    public interface IEsirConfiguration
    {
        /// <summary>
        /// Server adresa odakle se salju zahtevi ka serveru za fiskalizaciju
        /// </summary>
        string Host { get; set; }
        /// <summary>
        /// Zadnji deo putanje servisa za fiskalizaciju tj. URI servisa
        /// </summary>
        string ServicePath { get; set; }
        /// <summary>
        /// Port preko koga se šalje zahtév ka serveru za fiskalizaciju 
        /// </summary>
        int PortPrint { get; set; }
        /// <summary>
        /// Brzina emitovanja bita eksternog serijskog perifernog uređaj koji služi za ispis 
        /// </summary>
        int BaudRate { get; set; }
        /// <summary>
        /// Širina papira (80mm ili 57mm) verifikacionog bona.
        /// </summary>
        AlbenoFiscalHelperSrb.PaperSizeEnum PaperSize { get; set; }

        /// <summary>
        /// Allowed values are those of QrCodeGenerateType. An unset value is that enum's default.
        /// </summary>
        QrCodeGenerateType ProtocolType { get; set; }
    }
}
