using System;
using System.IO;
using System.Collections;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows.Forms;
using OpstiPribor;
using MreznoKopiranjeFajlova;

namespace DallaNia
{
  /// <summary>
  /// Copies installation files to one station's shared folder, after checking that the folder is
  /// visible and writable from the current account.
  /// </summary>
  public class KopiranjeFajlova
  {
    private Config config;

    public KopiranjeFajlova(Config config)
    {
      this.config = config;
    }

    /// <summary>
    /// Glavna metoda klase.
    /// </summary>
    /// <param name="config">Config: konfiguracija (koristi se konfiguracija prosleđena konstruktoru)</param>
    /// <param name="logFajlUpisPrikaz">LogFajlUpisPrikaz: upis i prikaz poruka u logu</param>
    /// <returns>true: metoda je uspešno obavljena
    /// false: nije uspešno obavljena</returns>
    public bool kopirajFajlove(Config config, LogFajlUpisPrikaz logFajlUpisPrikaz)
    {
      //pokupimo sve neophodne podatke iz konfiguracije
      Config.Folderi folderi = this.config.getFolderi();
      string izvorniFolder = folderi.getIzvorniFolder();
      string odredisniFolder = folderi.getOdredisniFolder();
      string odredisniKompjuter = folderi.getOdredisniKompjuter();

      //pokupimo ostale neophodne podatke
      string putanjaDoLoga = logFajlUpisPrikaz.getPutanjaLogFajl();
      TextBox logTBoks = logFajlUpisPrikaz.getLogBoks();
      string jezikPoruke = logFajlUpisPrikaz.getImeJezika();

      //parametri prikaza poruka
      bool vidljivGUI = true;
      // With vidljivGUI true, the message helpers only write to the log. Console output needs
      // vidljivGUI false and zakacenaKonzola true.
      bool zakacenaKonzola = false;

      //prvo proveravamo da li odredisni folder na koji kopiramo fajlove "vidimo"; ako ga ne vidimo, prekidamo dalje kopiranje fajlova
      PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi = PorukeInstaliranjeNaMrezi.getPorukeInstaliranjeNaMrezi();
      // Existence is checked first, so a missing or unreachable share is reported as such rather
      // than as missing write rights.
      if (!Directory.Exists(odredisniFolder))
      {
        porukaOnepostojanjuMreznogFoldera(odredisniFolder, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
        return false;
      }
      else
      {
        porukaOPostojanjuMreznogFoldera(odredisniFolder, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
      }

      //testiramo write dozvole nad odredisnim folderom, pa ukoliko ih nema tu prekidamo kopiranje
      if (!imaWritePravaNaFolderu(odredisniFolder))
      {
        porukaONepostojanjuWritePravaNadFolderom(odredisniFolder, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
        return false;
      }
      else
      {
        porukaOPostojanjuWritePravaNadFolderom(odredisniFolder, logFajlUpisPrikaz, porukeInstaliranjeNaMrezi, jezikPoruke, vidljivGUI, zakacenaKonzola);
      }

      //dobavljamo potrebne podatke iz konfiguracije kako bismo ih prosledili u narednu klasu
      ArrayList redosledStartera = this.config.getTipStartera().getRedosled();
      ArrayList idInstalacija = this.config.getInstalacije().getId();
      ArrayList putanjeInstalacija = this.config.getInstalacije().getPutanja();
      ArrayList vrsteInstalacija = this.config.getInstalacije().getVrsta();

      KopiranjeNaMrezi kopiratiFajlove = new KopiranjeNaMrezi(izvorniFolder, idInstalacija, putanjeInstalacija, vrsteInstalacija, KopiranjeNaMrezi.PorekloPoziva.mrezniStarter);
      kopiratiFajlove.nadjiIndekseZaInstaliranje(null, KopiranjeNaMrezi.PorekloPoziva.mrezniStarter);

      //sada vršimo kopiranje fajlova na jedan odredisni kompjuter, u jedan odredisni folder
      System.Collections.ArrayList odredisniKompjuteri = new System.Collections.ArrayList();
      System.Collections.ArrayList putanjeOdredisnih = new System.Collections.ArrayList();
      // One computer and one folder are passed as single-item lists; entries with the same index
      // belong together.
      odredisniKompjuteri.Add(odredisniKompjuter);
      putanjeOdredisnih.Add(odredisniFolder);
      if (!kopiratiFajlove.kopirajFajlovePrekoMreze(odredisniKompjuteri, putanjeOdredisnih, putanjaDoLoga, logTBoks, jezikPoruke, redosledStartera, vidljivGUI, zakacenaKonzola))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Metod koji proverava, testira da korisnik čiji je token prisutan ima write permission nad zadanim folderom.
    /// </summary>
    /// <param name="putanjaDoFoldera"></param>
    /// <returns></returns>
    private bool imaWritePravaNaFolderu(string putanjaDoFoldera)
    {
        // Only UnauthorizedAccessException counts as missing rights; other I/O errors reach the
        // caller of kopirajFajlove. If creation succeeds but deletion is refused, the result is
        // false and the probe file stays.
        try
        {
            //testiramo pisanje/brisanje nad zadatim folderom i ukoliko pisanje/brisanje nije dozvoljeno tu prekidamo
            File.Create(putanjaDoFoldera + @"\" + "temp_dorada_092018.txt").Close();
            // The name is fixed, so an existing file of that name is truncated by Create and then
            // deleted here.
            File.Delete(putanjaDoFoldera + @"\" + "temp_dorada_092018.txt");
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }

        return true;
    }

    private void porukaOnepostojanjuMreznogFoldera(string odredisniFolder, LogFajlUpisPrikaz logFajlUpisPrikaz, PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi, string jezikPoruke, bool vidljivGUI, bool zakacenaKonzola)
    {
      // Each message starts with the date and time from nadjiDatumIVreme; the other three helpers
      // build theirs the same way.
      string poruka = logFajlUpisPrikaz.nadjiDatumIVreme();
      poruka += porukeInstaliranjeNaMrezi.porukaNePostojiMrezniFolder(jezikPoruke, odredisniFolder);

      //upisivanje u log i prikaz poruke
      logFajlUpisPrikaz.upisivanjeULog(poruka, false, true);
      if (!vidljivGUI)
      {
        if (zakacenaKonzola)
        {
          Console.WriteLine(poruka);
        }
      }
    }

    private void porukaOPostojanjuMreznogFoldera(string odredisniFolder, LogFajlUpisPrikaz logFajlUpisPrikaz, PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi, string jezikPoruke, bool vidljivGUI, bool zakacenaKonzola)
    {
      string poruka = logFajlUpisPrikaz.nadjiDatumIVreme();
      poruka += porukeInstaliranjeNaMrezi.porukaPostojiMrezniFolder(jezikPoruke, odredisniFolder);

      //upisivanje u log i prikaz poruke
      logFajlUpisPrikaz.upisivanjeULog(poruka, false, true);
      if (!vidljivGUI)
      {
        if (zakacenaKonzola)
        {
          Console.WriteLine(poruka);
        }
      }
    }

    private void porukaOPostojanjuWritePravaNadFolderom(string odredisniFolder, LogFajlUpisPrikaz logFajlUpisPrikaz, PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi, string jezikPoruke, bool vidljivGUI, bool zakacenaKonzola)
    {
      string poruka = logFajlUpisPrikaz.nadjiDatumIVreme();
      poruka += porukeInstaliranjeNaMrezi.porukaPostojeWritePravaNadFolderom(jezikPoruke, odredisniFolder);

      //upisivanje u log i prikaz poruke
      logFajlUpisPrikaz.upisivanjeULog(poruka, false, true);
      if (!vidljivGUI)
      {
        if (zakacenaKonzola)
        {
          Console.WriteLine(poruka);
        }
      }
    }

    private void porukaONepostojanjuWritePravaNadFolderom(string odredisniFolder, LogFajlUpisPrikaz logFajlUpisPrikaz, PorukeInstaliranjeNaMrezi porukeInstaliranjeNaMrezi, string jezikPoruke, bool vidljivGUI, bool zakacenaKonzola)
    {
      string poruka = logFajlUpisPrikaz.nadjiDatumIVreme();
      poruka += porukeInstaliranjeNaMrezi.porukaNePostojeWritePravaNadFolderom(jezikPoruke, odredisniFolder);

      //upisivanje u log i prikaz poruke
      logFajlUpisPrikaz.upisivanjeULog(poruka, false, true);
      if (!vidljivGUI)
      {
        if (zakacenaKonzola)
        {
          Console.WriteLine(poruka);
        }
      }
    }
  }
}
