using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using OpstiPribor;

namespace DallaNia
{
  /// <summary>
  /// Loads installer accounts for a company from the central database, decrypts them and keeps the
  /// first one that exists and is a local administrator. Call nadjiJuzere before
  /// nadjiJuzeraAdministratora, or the lists are empty and no admin is found.
  /// </summary>
  public class JuzeriIzBaze
  {
    private const string imeProcedureJuzeri = "sp_GetSystemCredentialsAutoUpdatePOS";

    /// <summary>
    /// The three lists are parallel: one index holds one account's name, password and domain, and
    /// they are only appended together.
    /// </summary>
    private ArrayList juzer = new ArrayList();
    private ArrayList sifra = new ArrayList();
    private ArrayList domen = new ArrayList();

    private string juzerAdmin;
    private string sifraAdmin;
    private string domenAdmin;

    private int sifraPreduzeca;
    private int idJezika;
    private string nazivJezika;

    private string instancaBaza;
    private string juzerBaza;
    private string sifraBaza;

    /// <summary>
    /// Konstruktor klase koji obavlja evidenciju svih potrebnih parametara.
    /// </summary>
    /// <param name="sifraPreduzeca">int: šifra preduzeća</param>
    /// <param name="idJezika">int: ID jezika</param>
    /// <param name="nazivJezika">string: ime jezika</param>
    /// <param name="instancaBaza">string: instanca osnovne baze</param>
    /// <param name="juzerBaza">string: juzer do osnovne baze</param>
    /// <param name="sifraBaza">string: šifra juzera do osnovne baze</param>
    public JuzeriIzBaze(int sifraPreduzeca, int idJezika, string nazivJezika,
      string instancaBaza, string juzerBaza, string sifraBaza)
    {
      this.sifraPreduzeca = sifraPreduzeca;
      this.idJezika = idJezika;
      this.nazivJezika = nazivJezika;
      this.instancaBaza = instancaBaza;
      this.juzerBaza = juzerBaza;
      this.sifraBaza = sifraBaza;

      // Everything from the first colon on is dropped, so "SRV01:1433" becomes "SRV01".
      int indeksCrtica = this.instancaBaza.IndexOf(":");
      if (indeksCrtica >= 0)
      {
        this.instancaBaza = this.instancaBaza.Substring(0, indeksCrtica);
      }
    }

    /// <summary>
    /// Metod koji obrađuje glavni posao klase.
    /// </summary>
    /// <param name="opisProblema">(ref): string: ukoliko postoji problem, ovde se upisuje opis problema koji će kasnije biti iskomuniciran korisniku prigodnom porukom</param>
    /// <returns>True: uspešno obavljen posao - nalaženje juzera u bazi
    /// False: problem nastao pri pokušavanju nalaženja juzera u bazi</returns>
    public bool nadjiJuzere(ref string opisProblema)
    {
      PorukeStarter porukeStarter = PorukeStarter.getPorukeStarter();
      // Clears earlier results, including the chosen admin, so repeated calls do not pile up rows.
      isprazni();

      //uspostavljanje veze sa osnovnom bazom
      string connectionString = "";
      connectionString += "Data Source=";
      connectionString += instancaBaza;
      connectionString += ";Initial Catalog=";
      connectionString += GlobalneStatickeKonstante.bazaOsnovna;
      connectionString += ";User ID=";
      connectionString += juzerBaza;
      connectionString += ";Password=";
      connectionString += sifraBaza;
      connectionString += ";Integrated security=false";
      SqlConnection kon = new SqlConnection(connectionString);

      // Each failure point has its own code, JIB1 to JIB4, so the message shows which step failed.
      try
      {
        kon.Open();
      }
      catch (Exception)
      {
        opisProblema = porukeStarter.porukaNeuspeloPreuzimanjeJuzeraIzBaze(nazivJezika, "JIB1");
        return false;
      }

      //pozivanje procedure koja vraća sistemske naloge za instaliranje
      SqlCommand cmd = new SqlCommand(imeProcedureJuzeri, kon);
      cmd.CommandType = CommandType.StoredProcedure;

      SqlParameter parSifraPredu = cmd.Parameters.Add("@Sifra_Preduzeca", SqlDbType.Int);
      parSifraPredu.Direction = ParameterDirection.Input;
      parSifraPredu.Value = sifraPreduzeca;

      SqlParameter parIdJezika = cmd.Parameters.Add("@jezik_id", SqlDbType.VarChar);
      parIdJezika.Direction = ParameterDirection.Input;
      parIdJezika.Value = idJezika;

      SqlDataAdapter sqlAdapter = new SqlDataAdapter(cmd);
      DataSet ds = new DataSet();
      try
      {
        sqlAdapter.Fill(ds);
      }
      catch (Exception)
      {
        opisProblema = porukeStarter.porukaNeuspeloPreuzimanjeJuzeraIzBaze(nazivJezika, "JIB2");
        return false;
      }

      // A result set with no rows still counts as success and leaves the lists empty.
      if (ds.Tables.Count == 0)
      {
        opisProblema = porukeStarter.porukaNeuspeloPreuzimanjeJuzeraIzBaze(nazivJezika, "JIB3");
        return false;
      }

      // The columns username, userpassword and domain must exist; a missing one throws and is not
      // caught here. A null value becomes an empty string and is not decrypted.
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        string noviJuzer = "";
        if (dataRow["username"] != System.DBNull.Value)
        {
          noviJuzer = dataRow["username"].ToString();
        }

        string novaSifra = "";
        if (dataRow["userpassword"] != System.DBNull.Value)
        {
          novaSifra = dataRow["userpassword"].ToString();
        }

        string noviDomen = "";
        if (dataRow["domain"] != System.DBNull.Value)
        {
          noviDomen = dataRow["domain"].ToString();
        }

        //sada sve podatke dekriptujemo
        bool uspesno = true;
        // A row is added only if every non-empty field decrypts. A failed row is skipped whole,
        // which keeps the lists aligned.
        if (noviJuzer.Length > 0)
        {
          noviJuzer = DranoTo.getDranoTo().VratiDekriptovaniPodatak(noviJuzer, ref uspesno);
        }
        if (uspesno)
        {
          uspesno = true;
          if (novaSifra.Length > 0)
          {
            novaSifra = DranoTo.getDranoTo().VratiDekriptovaniPodatak(novaSifra, ref uspesno);
          }
          if (uspesno)
          {
            uspesno = true;
            if (noviDomen.Length > 0)
            {
              noviDomen = DranoTo.getDranoTo().VratiDekriptovaniPodatak(noviDomen, ref uspesno);
            }
            if (uspesno)
            {
                //ukoliko su juzer, šifra i domen uspešno dekriptovani, stavljamo ih u nizove
                juzer.Add(noviJuzer);
                sifra.Add(novaSifra);
                domen.Add(noviDomen);
            }
          }
        }
      }

      // The data is already read, so a failed close only sets the JIB4 message and the method
      // still returns true.
      try
      {
        kon.Close();
      }
      catch
      {
        opisProblema = porukeStarter.porukaNeuspeloPreuzimanjeJuzeraIzBaze(nazivJezika, "JIB4");
      }

      return true;
    }

    /// <summary>
    /// Metodi za pristup podacima o administratorskom nalogu.
    /// </summary>
    public void setJuzerAdmin(string juzerAdmin)
    {
      this.juzerAdmin = juzerAdmin;
    }
    public string getJuzerAdmin()
    {
      return juzerAdmin;
    }
    public void setSifraAdmin(string sifraAdmin)
    {
      this.sifraAdmin = sifraAdmin;
    }
    public string getSifraAdmin()
    {
      return sifraAdmin;
    }
    public void setDomenAdmin(string domenAdmin)
    {
      this.domenAdmin = domenAdmin;
    }
    public string getDomenAdmin()
    {
      return domenAdmin;
    }

    /// <summary>
    /// Metod koji među nađenim juzerima traži prvog koji postoji i pripada lokalnim administratorima.
    /// </summary>
    public bool nadjiJuzeraAdministratora(ref string opisProblema)
    {
      // Rows are tried in the order the procedure returns them, and the first match wins. An empty
      // domain means the account is looked up on this machine.
      bool nadjenAdministratorskiJuzer = false;
      for (int brojac = 0; brojac < juzer.Count; brojac++)
      {
        string jzr = juzer[brojac].ToString();
        string sifr = sifra[brojac].ToString();
        string domn = domen[brojac].ToString();
        //ako je domen zadat, proveravamo postojanje juzera na domenu, a inače lokalno
        bool nadjenJuzer = false;
        if (domn.Length > 0)
        {
          nadjenJuzer = postojiJuzerDomenski(jzr, domn);
        }
        else
        {
          nadjenJuzer = postojiJuzerLokalni(jzr);
        }
        // Membership is always checked against this machine's administrators group, by name only.
        if (nadjenJuzer && jesteJuzerAdministrator(jzr))
        {
          //evidentiramo i čuvamo ovog juzera
          juzerAdmin = jzr;
          sifraAdmin = sifr;
          domenAdmin = domn;
          nadjenAdministratorskiJuzer = true;
          break;
        }
      }

      if (!nadjenAdministratorskiJuzer)
      {
        PorukeStarter porukeStarter = PorukeStarter.getPorukeStarter();
        string poruka = porukeStarter.porukaNeuspeloNalazenjeAdministratorskogNalogaObavestenjeZaKasira(nazivJezika);
        // A new topmost form is the owner, so the message appears above other windows.
        MessageBox.Show(new Form { TopMost = true }, poruka);
        opisProblema = porukeStarter.porukaNeuspeloNalazenjeAdministratorskogNaloga(nazivJezika);
      }

      return nadjenAdministratorskiJuzer;
    }

    /// <summary>
    /// Metod koji ispituje da li zadati juzer postoji na domenu.
    /// </summary>
    /// <param name="juzer">string: ime juzera koji se ispituje</param>
    /// <param name="domen">string: ime domena, koji sadrži juzera koji se ispituje</param>
    /// <returns></returns>
    private bool postojiJuzerDomenski(string juzer, string domen)
    {
      bool postoji = false;
      // Any lookup error, such as an unreachable domain, counts as the account not existing;
      // postojiJuzerLokalni does the same.
      try
      {
        PrincipalContext ctx = new PrincipalContext(ContextType.Domain, domen);
        UserPrincipal upl = UserPrincipal.FindByIdentity(ctx, IdentityType.SamAccountName, juzer);
        if (upl != null)
        {
          postoji = true;
        }
      }
      catch(Exception)
      {
      }

      return postoji;
    }

    /// <summary>
    /// Metod koji ispituje da li zadati juzer postoji na lokalnoj mašini.
    /// </summary>
    /// <param name="juzer">string: ime juzera koji se ispituje</param>
    /// <returns></returns>
    private bool postojiJuzerLokalni(string juzer)
    {
      bool postoji = false;
      try
      {
        PrincipalContext ctx = new PrincipalContext(ContextType.Machine);
        UserPrincipal upl = UserPrincipal.FindByIdentity(ctx, IdentityType.SamAccountName, juzer);
        if (upl!=null)
        {
          postoji = true;
        }
      }
      catch(Exception)
      {
      }

      return postoji;
    }

    /// <summary>
    /// Metod koji ispituje da li zadati juzer pripada Administratorima.
    /// </summary>
    /// <param name="imeJuzeraNadjenog">string: ime juzera koji se ispituje</param>
    /// <returns></returns>
    private bool jesteJuzerAdministrator(string imeJuzeraNadjenog)
    {
      bool jeAdmin = false;

      // Lists group members through the WinNT provider. The comparison ignores case and domain, so
      // a domain account and a local account with the same name both match. Errors here are not
      // caught and reach the caller of nadjiJuzeraAdministratora.
      string adsPath = "WinNT://" + Environment.MachineName;
      DirectoryEntry machine = new DirectoryEntry(adsPath);
      foreach (object grp in (IEnumerable)machine.Children.Find("administrators", "group").Invoke("members", null))
      {
        // Translates the object to a DirectoryEntry object
        DirectoryEntry x = new DirectoryEntry(grp);
        if (x.Name.ToLower().CompareTo(imeJuzeraNadjenog.ToLower()) == 0)
        {
          jeAdmin = true;
        }
      }

      return jeAdmin;
    }

    /// <summary>
    /// Inicijalizacija praznih podataka o Juzerima i šiframa, a u slučaju admina, i domenu.
    /// </summary>
    public void isprazni()
    {
      juzer.Clear();
      sifra.Clear();
      domen.Clear();

      // Admin fields become empty strings, not null, so the getters return an empty string until
      // an account is found or set.
      juzerAdmin = "";
      sifraAdmin = "";
      domenAdmin = "";
    }
  }
}
