/*
 * Turns the program's command-line arguments into named values, each kept in its own small holder
 * class that pairs a fixed keyword with the value found for it. The constructor stores the
 * argument array, creates one holder per keyword and then runs one search method per holder, so
 * all values are filled in once the object exists. Each search looks for an argument of the form
 * keyword=value, compares the keyword without regard to letter case, and keeps the first non-empty
 * value. Four keywords split their value on '|' into an ArrayList. An absent keyword leaves the
 * holder's default, and KonzolniParametri repeats the same keyword strings as public constants.
 */
using System;
using System.Collections;
using OpstiPribor;

namespace DallaNia
{
	/// <summary>
	/// Vrsi nalazenje parametara koji su proslednjeni programu u komandnoj liniji.
	/// </summary>
	public class ParametriSaKonzole
	{

        /// <summary>
        /// Predstavlja znak jednako '='.
        /// </summary>
        private const string jednako = "=";
        /// <summary>
        /// Separator for the list-valued parameters starterOrder, restart and installPath, whose
        /// search methods split their value on it, so "starterOrder=a|b|c" becomes a list of three
        /// strings.
        /// </summary>
        private const char nabrajanje = '|';
	
		#region Klase parmetara 

        /// <summary>
        /// Holds the startMode value. It stays an empty string unless some argument of the form
        /// "startMode=X" with a non-empty X is found.
        /// </summary>
        public class NacinPokretanja
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji je zadužen za određivanje
            /// načina pokretanja programa 
            /// </summary>
            private const string kljucnaRec = "startMode";


            /// <summary>
            /// The search methods take their keyword from here, not from KonzolniParametri, so this
            /// constant is the one that decides which argument is matched.
            /// </summary>
            public string getKljucnaRec()
            {
                return NacinPokretanja.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setNacinPokretanja(String nacinPokretanja)
            {
                this.nacinPokretanja = nacinPokretanja;
            }

            public String getNacinPokretanja()
            {
                return nacinPokretanja;
            }
            #endregion
            /// <summary>
            /// Starts as "", so a caller can tell an absent startMode argument from a given one by
            /// testing for the empty string.
            /// </summary>
            private string nacinPokretanja = "";
        }

        /// <summary>
        /// Holds the sourceFolder value with its original letter case, because the search lowers
        /// only a copy of the argument for matching and cuts the value from the unchanged string.
        /// </summary>
        public class IzvorniFolder
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji je zadužen za određivanje 
            /// izvorog foldera, odnosno foldera odakle se instalacija i sinhronizuje.
            /// </summary>
            private const string kljucnaRec = "sourceFolder";


            public string getKljucnaRec()
            {
                return IzvorniFolder.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setIzvorniFolder(String izvorniFolder)
            {
                this.izvorniFolder = izvorniFolder;
            }

            public String getIzvorniFolder()
            {
                return izvorniFolder;
            }
            #endregion
            /// <summary>
            /// Empty until NadjiIzvorniFolder finds a sourceFolder argument with a non-empty value.
            /// </summary>
            private string izvorniFolder = "";
        }

        /// <summary>
        /// Holds the destinationFolder value as text, exactly as written after the '='.
        /// </summary>
        public class OdredisniFolder
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje odredišni folder,
            /// odnosno folder u koji se smeštaju instalacije.
            /// </summary>
            private const string kljucnaRec = "destinationFolder";


            public string getKljucnaRec()
            {
                return OdredisniFolder.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setOdredisniFolder(String odredisniFolder)
            {
                this.odredisniFolder = odredisniFolder;
            }

            public String getOdredisniFolder()
            {
                return odredisniFolder;
            }
            #endregion
            private string odredisniFolder = "";
        }

        /// <summary>
        /// Holds the destinationComputerName value. That keyword and destinationFolder share the
        /// start "destination", but neither is a prefix of the other, so an argument can match only
        /// one of them.
        /// </summary>
        public class ImeKompjutera
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar za određivanje imena kompijutera.
            /// </summary>
            private const string kljucnaRec = "destinationComputerName";


            public string getKljucnaRec()
            {
                return ImeKompjutera.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setImeKompjutera(String imeKompjutera)
            {
                this.imeKompjutera = imeKompjutera;
            }

            public String getImeKompjutera()
            {
                return imeKompjutera;
            }
            #endregion
            private string imeKompjutera = "";
        }

        /// <summary>
        /// Holds the instancebo value. Its keyword is longer than the one in SqlInstanca, and the
        /// two searches still keep their values apart, as traced at NadjiSqlInstancu.
        /// </summary>
        public class SqlInstancaBo
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje SQL instancu za BackOffice.
            /// </summary>
            private const string kljucnaRec = "instancebo";


            public string getKljucnaRec()
            {
                return SqlInstancaBo.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setSqlInstancaBo(String sqlInstanca)
            {
                this.sqlInstanca = sqlInstanca;
            }

            public String getSqlInstancaBo()
            {
                return sqlInstanca;
            }
            #endregion
            private string sqlInstanca = "";
        }

        /// <summary>
        /// Holds the instance value. Its keyword "instance" is also the start of "instancebo", so
        /// both kinds of argument pass this holder's prefix test, and the '=' check in
        /// NadjiSqlInstancu tells them apart.
        /// </summary>
        public class SqlInstanca
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje SQL instancu.
            /// </summary>
            private const string kljucnaRec = "instance";


            public string getKljucnaRec()
            {
                return SqlInstanca.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setSqlInstanca(String sqlInstanca)
            {
                this.sqlInstanca = sqlInstanca;
            }

            public String getSqlInstanca()
            {
                return sqlInstanca;
            }
            #endregion
            private string sqlInstanca = "";
        }

        /// <summary>
        /// Holds the value given after "sa=". The keyword is only two letters, so many arguments
        /// pass the prefix test. For example, "sample=1" leaves "mple=1", whose first character is
        /// not '=', and it is skipped.
        /// </summary>
        public class SqlJuzer
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje SQL korisnika.
            /// </summary>
            private const string kljucnaRec = "sa";


            public string getKljucnaRec()
            {
                return SqlJuzer.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setSqlJuzer(String sqlJuzer)
            {
                this.sqlJuzer = sqlJuzer;
            }

            public String getSqlJuzer()
            {
                return sqlJuzer;
            }
            #endregion
            private string sqlJuzer = "";
        }

        /// <summary>
        /// Holds the text given after "password=", unchanged and as a plain string.
        /// </summary>
        public class SqlSifra
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje SQL šifru.
            /// </summary>
            private const string kljucnaRec = "password";


            public string getKljucnaRec()
            {
                return SqlSifra.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setSqlSifra(String sqlSifra)
            {
                this.sqlSifra = sqlSifra;
            }

            public String getSqlSifra()
            {
                return sqlSifra;
            }
            #endregion
            private string sqlSifra = "";
        }

        /// <summary>
        /// Holds the value given after "oj=" as text. No check is made that it is a number, so
        /// "oj=abc" is stored as "abc".
        /// </summary>
        public class OrgJed
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje broj organizacione jedinice.
            /// </summary>
            private const string kljucnaRec = "oj";


            public string getKljucnaRec()
            {
                return OrgJed.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setOrgJed(String orgJed)
            {
                this.orgJed = orgJed;
            }

            public String getOrgJed()
            {
                return orgJed;
            }
            #endregion
            private string orgJed = "";
        }

        /// <summary>
        /// Holds the value given after "kasa=" as text, with no numeric check, like OrgJed.
        /// </summary>
        public class Kasa
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje broj kase.
            /// </summary>
            private const string kljucnaRec = "kasa";


            public string getKljucnaRec()
            {
                return Kasa.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setKasa(String kasa)
            {
                this.kasa = kasa;
            }

            public String getKasa()
            {
                return kasa;
            }
            #endregion
            private string kasa = "";

        }

        /// <summary>
        /// Holds the value given after "language=" as text, with its letter case kept.
        /// </summary>
        public class Jezik
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje jezik.
            /// </summary>
            private const string kljucnaRec = "language";


            public string getKljucnaRec()
            {
                return Jezik.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setJezik(String jezik)
            {
                this.jezik = jezik;
            }

            public String getJezik()
            {
                return jezik;
            }
            #endregion
            private string jezik = "";
        }

        /// <summary>
        /// Holds the starterType value as given. It is not checked against any list of allowed
        /// values here.
        /// </summary>
        public class TipStartera
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje tip startera (one click || custom).
            /// </summary>
            private const string kljucnaRec = "starterType";


            public string getKljucnaRec()
            {
                return TipStartera.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setTipStartera(String tipStartera)
            {
                this.tipStartera = tipStartera;
            }

            public String getTipStartera()
            {
                return tipStartera;
            }
            #endregion
            private string tipStartera = "";
        }

        /// <summary>
        /// Unlike the string holders, this one keeps the starterOrder value as an ArrayList of the
        /// '|'-separated parts, in the order they were written.
        /// </summary>
        public class RedosledStartera
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje
            /// redosled pokretanja starter-a.
            /// </summary>
            private const string kljucnaRec = "starterOrder";


            public string getKljucnaRec()
            {
                return RedosledStartera.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            /// <summary>
            /// Replaces the whole list reference. NadjiRedosledStartera always passes a newly built
            /// list.
            /// </summary>
            public void setRedosledStartera(ArrayList redosledStartera)
            {
                this.redosledStartera = redosledStartera;
            }

            /// <summary>
            /// Returns the stored list itself, so a change a caller makes to it is seen by every
            /// later caller of this getter.
            /// </summary>
            public ArrayList getRedosledStartera()
            {
                return this.redosledStartera;
            }
            #endregion
            /// <summary>
            /// Starts as an empty list, so a caller can iterate it even when no starterOrder
            /// argument was given.
            /// </summary>
            private ArrayList redosledStartera = new ArrayList();
        }

        /// <summary>
        /// Keeps the restart value as an ArrayList of its '|'-separated parts, built the same way
        /// as the starter order.
        /// </summary>
        public class Restart
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje da li posle odradjene
            /// instalacije ili sinhronizacije treba uraditi restart kompjutera.
            /// </summary>
            private const string kljucnaRec = "restart";


            public string getKljucnaRec()
            {
                return Restart.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setRestart(ArrayList restart)
            {
                this.restart = restart;
            }

            public ArrayList getRestart()
            {
                return this.restart;
            }
            #endregion
            /// <summary>
            /// An empty list here means no restart argument with a non-empty value was found.
            /// </summary>
            private ArrayList restart = new ArrayList();
        }

        /// <summary>
        /// Keeps the installPath value as an ArrayList, one entry for each '|'-separated path.
        /// </summary>
        public class PutanjaDoInstalacije
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje da putanju ka folderu gde je instalacije.
            /// </summary>
            private const string kljucnaRec = "installPath";


            public string getKljucnaRec()
            {
                return PutanjaDoInstalacije.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setPutanjaDoInstalacije(ArrayList putanjaDoInstalacije)
            {
                this.putanjaDoInstalacije = putanjaDoInstalacije;
            }

            public ArrayList getPutanjaDoInstalacije()
            {
                return this.putanjaDoInstalacije;
            }
            #endregion
            /// <summary>
            /// Starts empty, so the list has no entries when installPath is absent.
            /// </summary>
            private ArrayList putanjaDoInstalacije = new ArrayList();
        }

        /// <summary>
        /// Holds the posVersion value as a single string. It is not split on '|'.
        /// </summary>
        public class VerzijaPosZaInstalaciju
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje verziju POS-a koja treba da se instalira.
            /// </summary>
            private const string kljucnaRec = "posVersion";


            public string getKljucnaRec()
            {
                return VerzijaPosZaInstalaciju.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setVerzijaPosZaInstalaciju(String verzijaPosZaInstalaciju)
            {
                this.verzijaPosZaInstalaciju = verzijaPosZaInstalaciju;
            }

            public String getVerzijaPosZaInstalaciju()
            {
                return verzijaPosZaInstalaciju;
            }
            #endregion
            private string verzijaPosZaInstalaciju = "";
        }

        /// <summary>
        /// Follows the same pattern as the other string holders, except that its default is "0"
        /// instead of "".
        /// </summary>
        public class AbdejtujeSeBaza
        {
            /// <summary>
            /// Predstavlja ključnu reč za parametar koji određuje da se baza ne unosi vec da se samo abdejtuje.
            /// </summary>
            private const string kljucnaRec = "abdejtujeSeBaza";


            public string getKljucnaRec()
            {
                return AbdejtujeSeBaza.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setAbdejtujeSeBaza(string abdejtujeSeBaza)
            {
                this.abdejtujeSeBaza = abdejtujeSeBaza;
            }

            public String getAbdejtujeSeBaza()
            {
                return abdejtujeSeBaza;
            }
            #endregion
            /// <summary>
            /// "0" is kept when the argument is missing or has nothing after the '='. For example,
            /// "abdejtujeSeBaza=" leaves "0".
            /// </summary>
            private string abdejtujeSeBaza = "0";
        }

        /// <summary>
        /// Same shape as AbdejtujeSeBaza: keyword "gjno", a string value and a default of "0".
        /// </summary>
        public class GlupostJeNeogranicena
        {
            private const string kljucnaRec = "gjno";


            public string getKljucnaRec()
            {
                return GlupostJeNeogranicena.kljucnaRec;
            }
            #region Getter-i i Setter-i za datu klasu

            public void setGlupostJeNeogranicena(string glupostJeNeogranicena)
            {
                this.glupostJeNeogranicena = glupostJeNeogranicena;
            }

            public String getGlupostJeNeogranicena()
            {
                return glupostJeNeogranicena;
            }
            #endregion
            /// <summary>
            /// Stays "0" unless a "gjno=" argument with a non-empty value is found.
            /// </summary>
            private string glupostJeNeogranicena = "0";
        }
		#endregion

		#region Instance klasa za parametre

		/// <summary>
		/// One field per holder. Each is created in the constructor before any search runs, and
		/// each search method writes into whichever holder its field points to at that moment.
		/// </summary>
		private NacinPokretanja nacinPokretanja;
		private IzvorniFolder izvorniFolder;
		private OdredisniFolder odredisniFolder;
		private ImeKompjutera imeKompjutera;
		private SqlInstancaBo sqlInstancaBo;
		private SqlInstanca sqlInstanca;
		private SqlJuzer sqlJuzer;
		private SqlSifra sqlSifra;
		private OrgJed orgJed;
		private Kasa kasa;
		private Jezik jezik;
		private TipStartera tipStartera;
		private RedosledStartera redosledStartera;
		private Restart restart;
		private PutanjaDoInstalacije putanjaDoInstalacije;
		private VerzijaPosZaInstalaciju verzijaPosZaInstalaciju;
		private AbdejtujeSeBaza abdejtujeSeBaza;
		private GlupostJeNeogranicena glupostJeNeogranicena;
		#endregion

		#region Getter-i i Setter-i za instance generatora klasa

		/// <summary>
		/// Replacing a holder after construction does not rerun the search. The new holder keeps
		/// its own value until NadjiNacinPokretanja is called again.
		/// </summary>
		public void setNacinPokretanja(NacinPokretanja nacinPokretanja)
		{
			this.nacinPokretanja = nacinPokretanja;
		}

		/// <summary>
		/// Returns the live holder, not a copy, so calling a setter on it changes what every other
		/// reader of this object sees.
		/// </summary>
		public NacinPokretanja getNacinPokretanja()
		{
			return this.nacinPokretanja;
		}

		public void setIzvorniFolder(IzvorniFolder izvorniFolder)
		{
			this.izvorniFolder = izvorniFolder;
		}

		public IzvorniFolder getIzvorniFolder()
		{
			return this.izvorniFolder;
		}

		public void setOdredisniFolder(OdredisniFolder odredisniFolder)
		{
			this.odredisniFolder = odredisniFolder;
		}

		public OdredisniFolder getOdredisniFolder()
		{
			return this.odredisniFolder;
		}

		public void setImeKompjutera(ImeKompjutera imeKompjutera)
		{
			this.imeKompjutera = imeKompjutera;
		}

		public ImeKompjutera getImeKompjutera()
		{
			return this.imeKompjutera;
		}

        /// <summary>
        /// Same rule as the other holder setters: the search result stored in the old holder is not
        /// carried over to the new one.
        /// </summary>
        public void setSqlInstancaBo(SqlInstancaBo sqlInstancaBo)
		{
            this.sqlInstancaBo = sqlInstancaBo;
		}

        public SqlInstancaBo getSqlInstancaBo()
		{
            return this.sqlInstancaBo;
		}

		public void setSqlInstanca(SqlInstanca sqlInstanca)
		{
			this.sqlInstanca = sqlInstanca;
		}

		public SqlInstanca getSqlInstanca()
		{
			return this.sqlInstanca;
		}

        public void setSqlJuzer(SqlJuzer sqlJuzer)
        {
            this.sqlJuzer = sqlJuzer;
        }

        public SqlJuzer getSqlJuzer()
        {
            return this.sqlJuzer;
        }

        public void setSqlSifra(SqlSifra sqlSifra)
        {
            this.sqlSifra = sqlSifra;
        }

        public SqlSifra getSqlSifra()
        {
            return this.sqlSifra;
        }

        public void setOrgJed(OrgJed orgJed)
        {
            this.orgJed = orgJed;
        }

        public OrgJed getOrgJed()
        {
            return this.orgJed;
        }
        public void setKasa(Kasa kasa)
        {
            this.kasa = kasa;
        }

        public Kasa getKasa()
        {
            return this.kasa;
        }

        public void setJezik(Jezik jezik)
        {
            this.jezik = jezik;
        }

        public Jezik getJezik()
        {
            return this.jezik;
        }

        public void setTipStartera(TipStartera tipStartera)
        {
            this.tipStartera = tipStartera;
        }

        public TipStartera getTipStartera()
        {
            return this.tipStartera;
        }

		/// <summary>
		/// Replacing this holder discards the list found in the arguments. A later call to
		/// NadjiRedosledStartera fills the new holder only if a matching argument exists.
		/// </summary>
		public void setRedosledStartera(RedosledStartera redosledStartera)
		{
			this.redosledStartera = redosledStartera;
		}

		public RedosledStartera getRedosledStartera()
		{
			return redosledStartera;
		}

		public void setRestart(Restart restart)
		{
			this.restart = restart;
		}

		public Restart getRestart()
		{
			return restart;
		}

        public void setPutanjaDoInstalacije(PutanjaDoInstalacije putanjaDoInstalacije)
        {
            this.putanjaDoInstalacije = putanjaDoInstalacije;
        }

        public PutanjaDoInstalacije getPutanjaDoInstalacije()
        {
            return this.putanjaDoInstalacije;
        }

        public void setVerzijaPosZaInstalaciju(VerzijaPosZaInstalaciju verzijaPosZaInstalaciju)
        {
            this.verzijaPosZaInstalaciju = verzijaPosZaInstalaciju;
        }

        public VerzijaPosZaInstalaciju getVerzijaPosZaInstalaciju()
        {
            return this.verzijaPosZaInstalaciju;
        }

        public void setAbdejtujeSeBaza(AbdejtujeSeBaza abdejtujeSeBaza)
        {
            this.abdejtujeSeBaza = abdejtujeSeBaza;
        }

        public AbdejtujeSeBaza getAbdejtujeSeBaza()
        {
            return this.abdejtujeSeBaza;
        }
        public void setGlupostJeNeogranicena(GlupostJeNeogranicena glupostJeNeogranicena)
        {
            this.glupostJeNeogranicena = glupostJeNeogranicena;
        }
        public GlupostJeNeogranicena getGlupostJeNeogranicena()
        {
            return this.glupostJeNeogranicena;
        }
		#endregion

        /// <summary>
        /// Public copies of the keyword strings, equal to the private kljucnaRec constants in the
        /// holder classes. The search methods do not read these, so changing one here does not
        /// change what is matched, and the two must be edited together.
        /// </summary>
        public static class KonzolniParametri
        {
            /// <summary>
            /// Predstavlja konzolni parametar koji definiše način pokretanja programa.
            /// </summary>
            public const string nacinPokretanja = "startMode";

            /// <summary>
            /// Predstavlja konzolni parametar koji definiše izvorni folder.
            /// Tj.folder sa koga se sink potencijalno vrši ili iz koga se instalacija potencijalno odvija.
            /// </summary>
            public const string izvorniFolder = "sourceFolder";

            /// <summary>
            /// Predstavlja konzolni parametar koji definiše odredišni folder.
            /// Tj. folder u koji se instalacija odvija i na koji se odvija sinhronizacija.
            /// </summary>
            public const string odredisniFolder = "destinationFolder";


            /// <summary>
            /// Predstavlja konzolni paramenar koji definiše naziv kompijutera.
            /// </summary>
            public const string imeKompjutera = "destinationComputerName";

            /// <summary>
            /// Predstavlja konzolni parametar koji definiše SQL instancu za BackOffice.
            /// </summary>
            public const string sqlInstancaBo = "instancebo";

            /// <summary>
            /// Predsavlja konzolni parmetar koji definiše instancu sql-a.
            /// </summary>
            public const string sqlInstanca = "instance";

            /// <summary>
            /// Predstavlja konzolni parametar koji definiše SQL korisnika.
            /// </summary>
            public const string sqlJuzer = "sa";

            /// <summary>
            /// Predstavlja konzolni parametar koji definiše SQL šifru.
            /// </summary>
            public const string sqlSifra = "password";

            /// <summary>
            /// Predstavlja konzolni parametar koji definiše broj organizacione jedinice.
            /// </summary>
            public const string orgJed = "oj";

            /// <summary>
            /// Predstavlja konzolni parametar koji definiše broj kase.
            /// </summary>
            public const string kasa = "kasa";

            /// <summary>
            /// Predstavlja konzolni parametar koji definiše jezik.
            /// </summary>
            public const string jezik = "language";

            /// <summary> 
            /// Predstavlja konzolni parametar koji definiše da li je reč o custom-u ili one click-u. 
            /// </summary>
            public const string tipStartera = "starterType";
			
            /// <summary> 
            /// Predstavlja konzolni parametar koji definiše redosled pokretanja startera. 
            /// </summary>
            public const string redosledStartera = "starterOrder";
			

            /// <summary> 
            /// Predstavlja konzolni parametar koji definiše da li je se vrši restart ili ne.
            /// </summary>
            public const string restart = "restart";

            /// <summary>
            /// Predstavlja konzolni parametar koji definiše putanje do instalacije.
            /// </summary>
            public const string putanjaDoInstalacije = "installPath";

            /// <summary>
            /// Predstavlja konzolni parmetar koji definiše koja će se verzija instalacirati pri upotrebi one-click.
            /// </summary>
            public const string verzijaPosZaInstalaciju = "posVersion";

            /// <summary>
            /// Equals the keyword in AbdejtujeSeBaza.
            /// </summary>
            public const string abdejtujeSeBaza = "abdejtujeSeBaza";

            /// <summary>
            /// Equals the keyword in GlupostJeNeogranicena.
            /// </summary>
            public const string glupostJeNeogranicena = "gjno";


        }


		#region Poziv korisnog zapisa

		/// <summary>
		/// Raw argument array, kept for the life of the object so the public Nadji methods can be
		/// called again later and rescan the same arguments.
		/// </summary>
		private String[] argumenti; 
	
		/// <summary>
		/// Length and ToLower are called on the array and on each element, so the array and its
		/// elements must be non-null. An empty array is fine: every search loop runs zero times and
		/// every holder keeps its default.
		/// </summary>
		public ParametriSaKonzole(String[] argumenti)
		{
			this.argumenti = argumenti;
			// Every holder has to exist before the searches below, because each search calls
			// getKljucnaRec and a setter on its holder.
			nacinPokretanja = new NacinPokretanja();
			izvorniFolder = new IzvorniFolder();
			odredisniFolder = new OdredisniFolder();
			imeKompjutera = new ImeKompjutera();
			sqlInstancaBo = new SqlInstancaBo();
			sqlInstanca = new SqlInstanca();
			sqlJuzer = new SqlJuzer();
			sqlSifra = new SqlSifra();
			orgJed = new OrgJed();
			kasa = new Kasa();
            jezik = new Jezik();
			nacinPokretanja = new NacinPokretanja();
			tipStartera = new TipStartera();
			redosledStartera = new RedosledStartera();
			restart = new Restart();
			putanjaDoInstalacije = new PutanjaDoInstalacije();
			verzijaPosZaInstalaciju = new VerzijaPosZaInstalaciju();
			abdejtujeSeBaza = new AbdejtujeSeBaza();
            glupostJeNeogranicena = new GlupostJeNeogranicena();


			// The searches do not depend on one another, and each scans the whole array on its
			// own, so their order does not change the result. One argument feeds only the keyword
			// it starts with that is followed directly by '='; for example, "kasa=3" sets only
			// Kasa.
			NadjiNacinPokretanja();
			NadjiIzvorniFolder();
			NadjiOdredisniFolder();
			NadjiImeKompjutera();
			NadjiSqlInstancuBo();
			NadjiSqlInstancu();
			NadjiSqlJuzera();
			NadjiSqlSifru();
			NadjiOrgJed();
			NadjiKasa();
			NadjiJezik();
			NadjiTipStartera();
			NadjiRedosledStartera();
			NadjiRestart();
			NadjiPutanjaDoInstalacije();
			NadjiVerzijaPosZaInstalaciju();
			NadjiAbdejtujeSeBaza();
			NadjiGlupostJeNeogranicena();
        }
		#endregion

		#region Metooode koje vrše pretragu svakog od navedenih parametara

		/// <summary>
		/// Example: "STARTMODE=Auto" lowers to "startmode=auto", which starts with "startmode".
		/// Cutting nine characters leaves "=Auto", the leading '=' is dropped, and "Auto" is stored
		/// with its case kept, after which the loop stops.
		/// </summary>
		public void NadjiNacinPokretanja()
		{
			String kljcRec = nacinPokretanja.getKljucnaRec();
			for (int i=0; i<argumenti.Length; i++)
			{
				String arg = argumenti[i];
				// Both sides are lowered, so the keyword match ignores letter case, while the
				// value is later cut from the original argument.
				if (arg.ToLower().StartsWith(kljcRec.ToLower()))
				{
					// Cuts by the keyword's length from the unlowered argument, so the remainder
					// begins at the character right after the keyword.
					arg = arg.Substring(kljcRec.Length);
					// The length test has to come before Substring(0,1). An argument that is just
					// the keyword, such as "startMode", leaves an empty remainder, and taking one
					// character from it would throw.
					if (arg.Length != 0 && arg.Substring(0,1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						arg = arg.Substring(1);
						// "startMode=" gives an empty value, which is not stored. The loop goes
						// on, so a later "startMode=X" can still supply the value.
						if (arg.Length != 0)
						{
							nacinPokretanja.setNacinPokretanja(arg);
							// The first non-empty match wins: with "startMode=A" followed by
							// "startMode=B", A is kept and B is never looked at.
							break;
						}
					}
				}			
			}
		}

		/// <summary>
		/// Only the first '=' after the keyword is removed, so a value may itself contain '='. For
		/// example, "sourceFolder=a=b" stores "a=b".
		/// </summary>
		public void NadjiIzvorniFolder()
		{
			String kljcRec = izvorniFolder.getKljucnaRec();
			for (int i=0; i<argumenti.Length; i++)
			{
				String arg = argumenti[i];
				if (arg.ToLower().StartsWith(kljcRec.ToLower()))
				{
					arg = arg.Substring(kljcRec.Length);
					if (arg.Length != 0 && arg.Substring(0,1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						arg = arg.Substring(1);
						if (arg.Length != 0)
						{
							izvorniFolder.setIzvorniFolder(arg);
							break;
						}
					}
				}			
			}
		}

		/// <summary>
		/// Same matching rule as the other single-value searches. For example,
		/// "destinationFolder=C:\x" stores "C:\x".
		/// </summary>
		public void NadjiOdredisniFolder()
		{
			String kljcRec = odredisniFolder.getKljucnaRec();
			for (int i=0; i<argumenti.Length; i++)
			{
				String arg = argumenti[i];
				if (arg.ToLower().StartsWith(kljcRec.ToLower()))
				{
					arg = arg.Substring(kljcRec.Length);
					if (arg.Length != 0 && arg.Substring(0,1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						arg = arg.Substring(1);
						if (arg.Length != 0)
						{
							odredisniFolder.setOdredisniFolder(arg);
							break;
						}
					}
				}			
			}
		}

		/// <summary>
		/// Same matching rule. "destinationFolder=..." fails this prefix test because the letters
		/// after "destination" differ.
		/// </summary>
		public void NadjiImeKompjutera()
		{
			String kljcRec = imeKompjutera.getKljucnaRec();
			for (int i=0; i<argumenti.Length; i++)
			{
				String arg = argumenti[i];
				if (arg.ToLower().StartsWith(kljcRec.ToLower()))
				{
					arg = arg.Substring(kljcRec.Length);
					if (arg.Length != 0 && arg.Substring(0,1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						arg = arg.Substring(1);
						if (arg.Length != 0)
						{
							imeKompjutera.setImeKompjutera(arg);
							break;
						}
					}
				}			
			}
		}

		/// <summary>
		/// Example: "instancebo=SRV" leaves "=SRV" after the ten-character keyword, and "SRV" is
		/// stored.
		/// </summary>
		public void NadjiSqlInstancuBo()
		{
            String kljcRec = sqlInstancaBo.getKljucnaRec();
			for (int i=0; i<argumenti.Length; i++)
			{
				String arg = argumenti[i];
				if (arg.ToLower().StartsWith(kljcRec.ToLower()))
				{
					arg = arg.Substring(kljcRec.Length);
					if (arg.Length != 0 && arg.Substring(0,1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						arg = arg.Substring(1);
						if (arg.Length != 0)
						{
                            sqlInstancaBo.setSqlInstancaBo(arg);
							break;
						}
					}
				}			
			}
		}

		/// <summary>
		/// "instancebo=SRV" passes this prefix test, but removing "instance" leaves "bo=SRV", whose
		/// first character is 'b', so the argument is skipped and only "instance=..." can set this
		/// value.
		/// </summary>
		public void NadjiSqlInstancu()
		{
			String kljcRec = sqlInstanca.getKljucnaRec();
			for (int i=0; i<argumenti.Length; i++)
			{
				String arg = argumenti[i];
				if (arg.ToLower().StartsWith(kljcRec.ToLower()))
				{
					arg = arg.Substring(kljcRec.Length);
					if (arg.Length != 0 && arg.Substring(0,1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						arg = arg.Substring(1);
						if (arg.Length != 0)
						{
							sqlInstanca.setSqlInstanca(arg);
							break;
						}
					}
				}			
			}
		}

		/// <summary>
		/// Example: "sa=admin" leaves "=admin" after the two-character keyword, and "admin" is
		/// stored.
		/// </summary>
		public void NadjiSqlJuzera()
		{
			String kljcRec = sqlJuzer.getKljucnaRec();
			for (int i=0; i<argumenti.Length; i++)
			{
				String arg = argumenti[i];
				if (arg.ToLower().StartsWith(kljcRec.ToLower()))
				{
					arg = arg.Substring(kljcRec.Length);
					if (arg.Length != 0 && arg.Substring(0,1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						arg = arg.Substring(1);
						if (arg.Length != 0)
						{
							sqlJuzer.setSqlJuzer(arg);
							break;
						}
					}
				}			
			}
		}

        /// <summary>
        /// Same matching rule. The text after "password=" is stored as typed, letter case included.
        /// </summary>
        public void NadjiSqlSifru()
        {
            String kljcRec = sqlSifra.getKljucnaRec();
            for (int i = 0; i < argumenti.Length; i++)
            {
                String arg = argumenti[i];
                if (arg.ToLower().StartsWith(kljcRec.ToLower()))
                {
                    arg = arg.Substring(kljcRec.Length);
                    if (arg.Length != 0 && arg.Substring(0, 1).CompareTo(ParametriSaKonzole.jednako) == 0)
                    {
                        arg = arg.Substring(1);
                        if (arg.Length != 0)
                        {
                            sqlSifra.setSqlSifra(arg);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example: "oj=12" stores the text "12". Any conversion to a number is left to whoever
        /// reads OrgJed.
        /// </summary>
        public void NadjiOrgJed()
		{
			String kljcRec = orgJed.getKljucnaRec();
			for (int i=0; i<argumenti.Length; i++)
			{
				String arg = argumenti[i];
				if (arg.ToLower().StartsWith(kljcRec.ToLower()))
				{
					arg = arg.Substring(kljcRec.Length);
					if (arg.Length != 0 && arg.Substring(0,1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						arg = arg.Substring(1);
						if (arg.Length != 0)
						{
							orgJed.setOrgJed(arg);
							break;
						}
					}
				}			
			}
		}

		/// <summary>
		/// Example: "kasa=3" stores "3" as text. As with every search, a later "kasa=" argument is
		/// ignored once a value has been found.
		/// </summary>
		public void NadjiKasa()
		{
			String kljcRec = kasa.getKljucnaRec();
			for (int i=0; i<argumenti.Length; i++)
			{
				String arg = argumenti[i];
				if (arg.ToLower().StartsWith(kljcRec.ToLower()))
				{
					arg = arg.Substring(kljcRec.Length);
					if (arg.Length != 0 && arg.Substring(0,1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						arg = arg.Substring(1);
						if (arg.Length != 0)
						{
							kasa.setKasa(arg);
							break;
						}
					}
				}			
			}
		}

        /// <summary>
        /// Example: "language=EN" stores "EN". The case is kept even though the keyword match
        /// ignores it.
        /// </summary>
        public void NadjiJezik()
        {
            String kljcRec = jezik.getKljucnaRec();
            for (int i = 0; i < argumenti.Length; i++)
            {
                String arg = argumenti[i];
                if (arg.ToLower().StartsWith(kljcRec.ToLower()))
                {
                    arg = arg.Substring(kljcRec.Length);
                    if (arg.Length != 0 && arg.Substring(0, 1).CompareTo(ParametriSaKonzole.jednako) == 0)
                    {
                        arg = arg.Substring(1);
                        if (arg.Length != 0)
                        {
                            jezik.setJezik(arg);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the starterType value as given. No value is rejected here.
        /// </summary>
        public void NadjiTipStartera()
        {
            String kljcRec = tipStartera.getKljucnaRec();
            for (int i = 0; i < argumenti.Length; i++)
            {
                String arg = argumenti[i];
                if (arg.ToLower().StartsWith(kljcRec.ToLower()))
                {
                    arg = arg.Substring(kljcRec.Length);
                    if (arg.Length != 0 && arg.Substring(0, 1).CompareTo(ParametriSaKonzole.jednako) == 0)
                    {
                        arg = arg.Substring(1);
                        if (arg.Length != 0)
                        {
                            tipStartera.setTipStartera(arg);
                            break;
                        }
                    }
                }
            }
        }
		/// <summary>
		/// Uses the same keyword=value matching as the single-value searches, then turns the value
		/// into a list instead of storing the string.
		/// </summary>
		public void NadjiRedosledStartera()
		{
			String kljucnaRecKonzolniParametar = redosledStartera.getKljucnaRec();
			for (int indeksArgumenta = 0; indeksArgumenta < argumenti.Length; indeksArgumenta++)
			{
				String argument = argumenti[indeksArgumenta];
				if (argument.ToLower().StartsWith(kljucnaRecKonzolniParametar.ToLower()))
				{
					argument = argument.Substring(kljucnaRecKonzolniParametar.Length);
					if (argument.Length != 0 && argument.Substring(0, 1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						argument = argument.Substring(1);
						if (argument.Length != 0)
						{
							ArrayList radniRedosled = new ArrayList();
							// Split keeps empty parts. For example, "a||b" gives "a", "", "b", and
							// "a|" gives "a", "". A value with no '|' gives a one-element list.
							String[] redosledStartera = argument.Split(ParametriSaKonzole.nabrajanje);
							foreach (String oznakaStartera in redosledStartera)
							{
								radniRedosled.Add(oznakaStartera);
							}
							// The new list replaces the holder's list instead of being added to
							// it, and the break that follows means only the first matching
							// argument contributes.
							this.redosledStartera.setRedosledStartera(radniRedosled);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Example: "restart=1" produces a list with the single entry "1". "restart=1|0" produces
		/// two entries.
		/// </summary>
		public void NadjiRestart()
		{
			String kljucnaRecKonzolniParametar = restart.getKljucnaRec();
			for (int indeksArgumenta = 0; indeksArgumenta < argumenti.Length; indeksArgumenta++)
			{
				String argument = argumenti[indeksArgumenta];
				if (argument.ToLower().StartsWith(kljucnaRecKonzolniParametar.ToLower()))
				{
					argument = argument.Substring(kljucnaRecKonzolniParametar.Length);
					if (argument.Length != 0 && argument.Substring(0, 1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						argument = argument.Substring(1);
						if (argument.Length != 0)
						{
							// Built fresh for each successful match, so the holder's earlier list
							// is not modified.
							ArrayList restartartera = new ArrayList();
							String[] vrednRestarta = argument.Split(ParametriSaKonzole.nabrajanje);
							foreach (String restarstara in vrednRestarta)
							{
								restartartera.Add(restarstara);
							}
							this.restart.setRestart(restartartera);
							break;
						}
					}
				}
			}
		}
		/// <summary>
		/// Example: "installPath=C:\a|D:\b" produces two entries, "C:\a" and "D:\b". A path that
		/// contains '|' would be split apart.
		/// </summary>
		public void NadjiPutanjaDoInstalacije()
		{
			String kljucnaRecKonzolniParametar = putanjaDoInstalacije.getKljucnaRec();
			for (int indeksArgumenta = 0; indeksArgumenta < argumenti.Length; indeksArgumenta++)
			{
				String argument = argumenti[indeksArgumenta];
				if (argument.ToLower().StartsWith(kljucnaRecKonzolniParametar.ToLower()))
				{
					argument = argument.Substring(kljucnaRecKonzolniParametar.Length);
					if (argument.Length != 0 && argument.Substring(0, 1).CompareTo(ParametriSaKonzole.jednako) == 0)
					{
						argument = argument.Substring(1);
						if (argument.Length != 0)
						{
							ArrayList pomocniArrayList = new ArrayList();
							String[] putanjaDoInstalacije = argument.Split(ParametriSaKonzole.nabrajanje);
							foreach (String putanja in putanjaDoInstalacije)
							{
								pomocniArrayList.Add(putanja);
							}
							this.putanjaDoInstalacije.setPutanjaDoInstalacije(pomocniArrayList);
							break;
						}
					}
				}
			}
		}

        /// <summary>
        /// Single-value search: "posVersion=2|3" is stored as the one string "2|3" and is not
        /// split.
        /// </summary>
        public void NadjiVerzijaPosZaInstalaciju()
        {
            String kljucnaRecKonzolniParametar = verzijaPosZaInstalaciju.getKljucnaRec();
            for (int indeksArgumenta = 0; indeksArgumenta < argumenti.Length; indeksArgumenta++)
            {
                String argument = argumenti[indeksArgumenta];
                if (argument.ToLower().StartsWith(kljucnaRecKonzolniParametar.ToLower()))
                {
                    argument = argument.Substring(kljucnaRecKonzolniParametar.Length);
                    if (argument.Length != 0 && argument.Substring(0, 1).CompareTo(ParametriSaKonzole.jednako) == 0)
                    {
                        argument = argument.Substring(1);
                        if (argument.Length != 0)
                        {
                            verzijaPosZaInstalaciju.setVerzijaPosZaInstalaciju(argument);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example: "abdejtujeSeBaza=1" stores "1". Without such an argument the holder keeps "0".
        /// </summary>
        public void NadjiAbdejtujeSeBaza()
        {
            String kljucnaRecKonzolniParametar = abdejtujeSeBaza.getKljucnaRec();
            for (int indeksArgumenta = 0; indeksArgumenta < argumenti.Length; indeksArgumenta++)
            {
                String argument = argumenti[indeksArgumenta];
                if (argument.ToLower().StartsWith(kljucnaRecKonzolniParametar.ToLower()))
                {
                    argument = argument.Substring(kljucnaRecKonzolniParametar.Length);
                    if (argument.Length != 0 && argument.Substring(0, 1).CompareTo(ParametriSaKonzole.jednako) == 0)
                    {
                        argument = argument.Substring(1);
                        if (argument.Length != 0)
                        {
                            abdejtujeSeBaza.setAbdejtujeSeBaza(argument);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same single-value rule for the "gjno" keyword. A match with a non-empty value replaces
        /// the default "0".
        /// </summary>
        public void NadjiGlupostJeNeogranicena()
        {
            String kljucnaRecKonzolniParametar = glupostJeNeogranicena.getKljucnaRec();
            for (int indeksArgumenta = 0; indeksArgumenta < argumenti.Length; indeksArgumenta++)
            {
                String argument = argumenti[indeksArgumenta];
                if (argument.ToLower().StartsWith(kljucnaRecKonzolniParametar.ToLower()))
                {
                    argument = argument.Substring(kljucnaRecKonzolniParametar.Length);
                    if (argument.Length != 0 && argument.Substring(0, 1).CompareTo(ParametriSaKonzole.jednako) == 0)
                    {
                        argument = argument.Substring(1);
                        if (argument.Length != 0)
                        {
                            glupostJeNeogranicena.setGlupostJeNeogranicena(argument);
                            break;
                        }
                    }
                }
            }
        }
		#endregion
	}
}
