using System;
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    /// <summary>
    /// Sluzi za inicijalizaciju parametara koji se prosledjuju biblioteci
    /// </summary>
    /// <see cref="ESIR_API.Processing.EsirInitialize"/>
    /// <seealso cref="ESIR_API.IEsirInitialize"/>
    public interface IEsirInitParameters
    {
        /// <summary>
        /// String za konekciju sa bazom podataka
        /// </summary>
        string SqlConnection { get; set; }
        /// <summary>
        /// Sifra poreskog obveznika koji se nalazi u bazi podataka 
        /// u tabeli Preduzece u koloni Sifra
        /// </summary>
        int SifraPreduzeca { set; get; }
        /// <summary>
        /// Id jezika koji se nalazi u bazi podataka 
        /// u tabeli Jezik u koloni JezikId
        /// </summary>
        int JezikId { set; get; }
        /// <summary>
        /// Url za servis fiskalizacije
        /// </summary>
        string PutanjaServisa { set; get; }
        /// <summary>
        /// Id org jedinice preko koje se vrsi fiskalizacija i štampa
        /// nalazi se u bazi podataka u tabeli Fiskalizacija u koloni FkOrgJedinica
        /// </summary>
        int FkOrgJedinica { set; get; }
        /// <summary>
        /// Broj fiskalne kase, prema broju fiskalne kase se uzimaju
        /// povezani serveri za fiskalizaciju
        /// nalazi se u bazi podataka u tabeli Fiskalizacija koloni BrojKase
        /// </summary>
        short BrojKase { set; get; }
        /// <summary>
        /// Konfiguracioni informacija za fiskalizaciju
        /// </summary>
        /// <see cref="ESIR_API.IFiscalizationOnLineConfiguration"/>
        IFiscalizationOnLineConfiguration FiscalizationOnLineConfiguration { get; set; }
        /// <summary>
        /// Širina papira (80mm ili 57mm) verifikacionog bona.
        /// </summary>
        AlbenoFiscalHelperSrb.PaperSizeEnum PaperSize { get; set; }
        /// <summary>
        /// Printer settings for receipt output. The interface does not say whether null is allowed,
        /// so implementations decide.
        /// </summary>
        IPrinterConfigurator PrinterConfigurator { set; get; }
        /// <summary>
        /// Ime uredjaja koji se nalazi u fiskalnom selfu, a služi za izdavanje računa
        /// Ako korisnik nije paslao ime uredjaja za svaki zahtev za štampanje se
        /// učitava ime uredjaja iz fisklanog selfa, ukoliko korisnik prosledi ime uredjaja 
        /// sistem ce tada da izda račun na zadatom imenu uređaja.
        /// Podrazumevano ime je NONFISCAL
        /// </summary>
        string UserDeviceName { get; set; }

        /// <summary>
        /// True or false choice about licence activation, the same kind of flag that
        /// IEsirDataManager.LPFRLicencing accepts.
        /// </summary>
        bool ActivateLicence { get; set; }
    }
}
