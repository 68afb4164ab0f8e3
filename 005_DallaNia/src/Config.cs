/*
 * Holds a launcher configuration: an XML file in a start folder is read into eight nested holder
 * objects, and values from the console or the database can then overwrite parts of it.
 * procitajKonfiguraciju resets the holders and walks the XML with a forward-only reader, using one
 * flag per section to route each element's attributes into the matching holder.
 * prepakujSaParametrimaSaKonzole must run after that read, because it matches console restart ids
 * against the Installation ids loaded from the file. prepakujSaPodacimaIzBaze replaces only the
 * user, password and domain. Every holder is exposed by reference through its getter, so callers
 * and later calls share the same objects and lists.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;

namespace DallaNia
{
    /// <summary>
    /// Owns one instance of each nested holder type; each field starts as a fresh object, so a
    /// getter returns null only if a setter was given null.
    /// </summary>
    public class Config
    {
        private Preduzece preduzece = new Preduzece();
        private Jezik jezik = new Jezik();
        private NacinPokretanja nacinPokretanja = new NacinPokretanja();
        private JuzerKomp juzerKomp = new JuzerKomp();
        private Folderi folderi = new Folderi();
        private SqlLokal sqlLokal = new SqlLokal();
        private TipStartera tipStartera = new TipStartera();
        private Instalacije instalacije = new Instalacije();

        public void setPreduzece(Preduzece preduzece)
        {            
            this.preduzece = preduzece;
        }

        public Preduzece getPreduzece()
        {     
            return preduzece;
        }

        public void setJezik(Jezik jezik)
        {
            this.jezik = jezik;
        }

        public Jezik getJezik()
        {
            return jezik;
        }

        public void setNacinPokretanja(NacinPokretanja nacinPokretanja)
        {
            this.nacinPokretanja = nacinPokretanja;
        }

        public NacinPokretanja getNacinPokretanja()
        {
            return nacinPokretanja;
        }

        public void setJuzerKomp(JuzerKomp juzerKomp)
        {
            this.juzerKomp = juzerKomp;
        }

        public JuzerKomp getJuzerKomp()
        {
            return juzerKomp;
        }

        public void setFolderi(Folderi folderi)
        {
            this.folderi = folderi;
        }

        public Folderi getFolderi()
        {
            return folderi;
        }

        public void setSqlLokal(SqlLokal sqlLokal)
        {
            this.sqlLokal = sqlLokal;
        }

        public SqlLokal getSqlLokal()
        {
            return sqlLokal;
        }

        public void setTipStartera(TipStartera tipStartera)
        {
            this.tipStartera = tipStartera;
        }

        public TipStartera getTipStartera()
        {
            return tipStartera;
        }

        public void setInstalacije(Instalacije instalacije)
        {
            this.instalacije = instalacije;
        }

        public Instalacije getInstalacije()
        {
            return instalacije;
        }

        /// <summary>
        /// Full path of the XML file, fixed once in the constructor; it stays empty only until the
        /// constructor runs.
        /// </summary>
        private String putanjaXML = "";

        public String getPutanjaXML()
        {
            return putanjaXML;
        }

        /// <summary>
        /// Always inserts one backslash between startniFolder and the file-name constant, so a
        /// startniFolder that already ends in a separator gives a doubled one.
        /// </summary>
        public Config(String startniFolder)
        {
            putanjaXML = startniFolder + "\\" + OpstiPribor.GlobalneStatickeKonstante.xmlConfigNameDallaNia;
        }

        /// <summary>
        /// Returns true when the whole file was read and false on any exception, such as a missing
        /// file or malformed XML. Sections read before a failure keep their values. Preduzece is
        /// neither reset nor read here.
        /// </summary>
        public bool procitajKonfiguraciju()
        {
            // Clearing first means a section absent from the file stays empty (or an empty list)
            // instead of keeping values from an earlier read; Instalacije must be cleared because
            // dodaj only appends.
            jezik.isprazni();
            nacinPokretanja.isprazni();
            juzerKomp.isprazni();
            folderi.isprazni();
            sqlLokal.isprazni();
            tipStartera.isprazni();
            instalacije.isprazni();

            // At most one flag is true at a time; a section element sets its own flag and clears
            // the rest, and the handling block below then reads attributes from that same element.
            bool procitanJezik = false;
            bool procitanNacinPokretanja = false;
            bool procitanJuzerKomp = false;
            bool procitanFolderi = false;
            bool procitanSqlLokal = false;
            bool procitanTipStartera = false;
            bool procitanInstalacije = false;
            try
            {
                // The path comes from the constructor; a missing file throws here, and the outer
                // catch turns that into false.
                XmlReader xReader = XmlReader.Create(putanjaXML);
                // MoveToContent puts the reader on the root element, and the first Read steps past
                // it, so the loop never looks at the root's own attributes.
                xReader.MoveToContent();

                while (xReader.Read())
                {
                    // Element names are compared exactly and case-sensitively; an element with any
                    // other name leaves the flags as they were.
                    if ((xReader.NodeType == XmlNodeType.Element) && (xReader.Name == "Language"))
                    {
                        procitanJezik = true;
                        procitanNacinPokretanja = false;
                        procitanJuzerKomp = false;
                        procitanFolderi = false;
                        procitanSqlLokal = false;
                        procitanTipStartera = false;
                        procitanInstalacije = false;
                    }
                    else if ((xReader.NodeType == XmlNodeType.Element) && (xReader.Name == "Start"))
                    {
                        procitanJezik = false;
                        procitanNacinPokretanja = true;
                        procitanJuzerKomp = false;
                        procitanFolderi = false;
                        procitanSqlLokal = false;
                        procitanTipStartera = false;
                        procitanInstalacije = false;
                    }
                    else if ((xReader.NodeType == XmlNodeType.Element) && (xReader.Name == "Credentials"))
                    {
                        procitanJezik = false;
                        procitanNacinPokretanja = false;
                        procitanJuzerKomp = true;
                        procitanFolderi = false;
                        procitanSqlLokal = false;
                        procitanTipStartera = false;
                        procitanInstalacije = false;
                    }
                    else if ((xReader.NodeType == XmlNodeType.Element) && (xReader.Name == "Folders"))
                    {
                        procitanJezik = false;
                        procitanNacinPokretanja = false;
                        procitanJuzerKomp = false;
                        procitanFolderi = true;
                        procitanSqlLokal = false;
                        procitanTipStartera = false;
                        procitanInstalacije = false;
                    }
                    else if ((xReader.NodeType == XmlNodeType.Element) && (xReader.Name == "Sql"))
                    {
                        procitanJezik = false;
                        procitanNacinPokretanja = false;
                        procitanJuzerKomp = false;
                        procitanFolderi = false;
                        procitanSqlLokal = true;
                        procitanTipStartera = false;
                        procitanInstalacije = false;
                    }
                    else if ((xReader.NodeType == XmlNodeType.Element) && (xReader.Name == "StarterType"))
                    {
                        procitanJezik = false;
                        procitanNacinPokretanja = false;
                        procitanJuzerKomp = false;
                        procitanFolderi = false;
                        procitanSqlLokal = false;
                        procitanTipStartera = true;
                        procitanInstalacije = false;
                    }
                    else if ((xReader.NodeType == XmlNodeType.Element) && (xReader.Name == "InstallationList"))
                    {
                        procitanJezik = false;
                        procitanNacinPokretanja = false;
                        procitanJuzerKomp = false;
                        procitanFolderi = false;
                        procitanSqlLokal = false;
                        procitanTipStartera = false;
                        procitanInstalacije = true;
                    }

                    // For every section except the installation list, the flag is cleared right
                    // after use, so only the section element's own attributes are read; its child
                    // elements are not.
                    if (procitanJezik)
                    {
                        // A missing attribute becomes an empty string, which is never a supported
                        // name, so it falls back to the default. For example, name="xx" or no name
                        // gives getPodrazumevaniJezik().
                        String imeJezika = prevediNullStrNaPrazanStr(xReader.GetAttribute("name"));
                        if (jezik.podrzanJezik(imeJezika) == false)
                        {
                            imeJezika = jezik.getPodrazumevaniJezik();
                        }
                        // postavi also looks up the numeric id for the chosen name.
                        jezik.postavi(imeJezika);

                        procitanJezik = false;
                    }
                    else if (procitanNacinPokretanja)
                    {
                        // The mode is stored as written, with no validation; a missing attribute
                        // stores an empty string.
                        String nacinPokretanja = prevediNullStrNaPrazanStr(xReader.GetAttribute("mode"));
                        
                        this.nacinPokretanja.postavi(nacinPokretanja);

                        procitanNacinPokretanja = false;
                    }
                    else if (procitanJuzerKomp)
                    {
                        String user = prevediNullStrNaPrazanStr(xReader.GetAttribute("user"));
                        String password = prevediNullStrNaPrazanStr(xReader.GetAttribute("password"));
                        String domain = prevediNullStrNaPrazanStr(xReader.GetAttribute("domain"));
                        String useDataBaseStr = prevediNullStrNaPrazanStr(xReader.GetAttribute("useDataBase"));
                        bool useDataBase;
                        try
                        {
                            // ToLower lets "True" or "TRUE" parse as true; an empty string or a
                            // value such as "1" or "yes" throws FormatException and ends up as
                            // false.
                            useDataBase = Boolean.Parse(useDataBaseStr.ToLower());
                        }
                        catch
                        {
                            useDataBase = false;
                        }

                        juzerKomp.postavi(user, password, domain, useDataBase);
                        

                        procitanJuzerKomp = false;
                    }
                    else if (procitanFolderi)
                    {
                        String sourceFolder = prevediNullStrNaPrazanStr(xReader.GetAttribute("sourceFolder"));
                        String destinationFolder = prevediNullStrNaPrazanStr(xReader.GetAttribute("destinationFolder"));
                        String destinationComputerName = prevediNullStrNaPrazanStr(xReader.GetAttribute("destinationComputerName"));
                        
                        folderi.postavi(sourceFolder, destinationFolder, destinationComputerName);

                        procitanFolderi = false;
                    }
                    else if (procitanSqlLokal)
                    {
                        // Each missing attribute becomes an empty string. The till attribute is
                        // passed as brojKase and orgUnit as oj; note the order in the call below,
                        // where oj comes before till.
                        String instancebo = prevediNullStrNaPrazanStr(xReader.GetAttribute("instancebo"));
                        String instance = prevediNullStrNaPrazanStr(xReader.GetAttribute("instance"));
                        String user = prevediNullStrNaPrazanStr(xReader.GetAttribute("user"));
                        String password = prevediNullStrNaPrazanStr(xReader.GetAttribute("password"));
                        String till = prevediNullStrNaPrazanStr(xReader.GetAttribute("till"));
                        String oj = prevediNullStrNaPrazanStr(xReader.GetAttribute("orgUnit"));
                        String abdejtujeSeBazaStr = prevediNullStrNaPrazanStr(xReader.GetAttribute("updateHubiePos"));
                        bool abdejtujeSeBaza;
                        try
                        {
                            // Parsed the same way as useDataBase: only a case-insensitive "true"
                            // gives true, and everything else, including a missing attribute,
                            // gives false.
                            abdejtujeSeBaza = Boolean.Parse(abdejtujeSeBazaStr.ToLower());
                        }
                        catch
                        {
                            abdejtujeSeBaza = false;
                        }                        

                        sqlLokal.postavi(instancebo, instance, user, password, oj, till, abdejtujeSeBaza);

                        procitanSqlLokal = false;
                    }
                    else if (procitanTipStartera)
                    {
                        String tipStartera = prevediNullStrNaPrazanStr(xReader.GetAttribute("type"));
                        ArrayList redosledStr = new ArrayList();
                        // String.Split returns one element even for an empty string, so a missing
                        // order attribute gives a list holding a single empty entry. For example,
                        // "3|1|2" gives ["3","1","2"].
                        foreach (String id in prevediNullStrNaPrazanStr(xReader.GetAttribute("order")).Split('|'))
                        {
                            redosledStr.Add(id);
                        }
                        ArrayList restartStr = new ArrayList();
                        foreach (String id in prevediNullStrNaPrazanStr(xReader.GetAttribute("restart")).Split('|'))
                        {
                            restartStr.Add(id);
                        }
                        // The newTypeParadigm attribute is stored as jalvaDexTip and is returned
                        // by getCedaVeljaTip.
                        String jalvaDexTipStartera = prevediNullStrNaPrazanStr(xReader.GetAttribute("newTypeParadigm"));

                        // The two new lists are stored by reference, so a later isprazni clears
                        // these same list objects in place.
                        this.tipStartera.postavi(tipStartera, redosledStr, restartStr, jalvaDexTipStartera);

                        procitanTipStartera = false;
                    }
                    else if (procitanInstalacije)
                    {
                        // This also skips the InstallationList element itself and any other child
                        // element that is not named Installation.
                        if ((xReader.NodeType == XmlNodeType.Element) && (xReader.Name.CompareTo("Installation") == 0))
                        {
                            String path = prevediNullStrNaPrazanStr(xReader.GetAttribute("path"));
                            String type = prevediNullStrNaPrazanStr(xReader.GetAttribute("type"));
                            String id = prevediNullStrNaPrazanStr(xReader.GetAttribute("id"));
                            String installPath = prevediNullStrNaPrazanStr(xReader.GetAttribute("installPath"));

                            // A missing attribute is stored as an empty string, which keeps the
                            // four parallel lists in Instalacije the same length.
                            instalacije.dodaj(path, type, id, installPath);
                        }
                    }
                }
                

            }
            catch (Exception)
            {                
                // The exception is swallowed, so callers only learn that the read failed, not why.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lets the readers above treat a missing attribute as an empty string, so the holders
        /// never receive null from the XML.
        /// </summary>
        private String prevediNullStrNaPrazanStr(String nekiStr)
        {
            if (nekiStr != null)
            {
                return nekiStr;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Overwrites folders, SQL settings, language, start mode and starter settings with console
        /// values, then writes console install paths into the Installation entries read from XML.
        /// It returns false on any exception or on an unknown restart id. Changes made before the
        /// failure are kept, because nothing is rolled back. verzijaPos receives the console
        /// version, shortened as described below.
        /// </summary>
        public bool prepakujSaParametrimaSaKonzole(ParametriSaKonzole parametriSaKonzole, ref String verzijaPos)
        {
            try
            {
                String izvorniFolder = parametriSaKonzole.getIzvorniFolder().getIzvorniFolder();
                folderi.setIzvorniFolder(izvorniFolder);
                String odredisniFolder = parametriSaKonzole.getOdredisniFolder().getOdredisniFolder();
                folderi.setOdredisniFolder(odredisniFolder);
                String odredisniKompjuter = parametriSaKonzole.getImeKompjutera().getImeKompjutera();
                folderi.setOdredisniKompjuter(odredisniKompjuter);
                String instancaBo = parametriSaKonzole.getSqlInstancaBo().getSqlInstancaBo();
                sqlLokal.setInstancaBo(instancaBo);
                String instanca = parametriSaKonzole.getSqlInstanca().getSqlInstanca();
                sqlLokal.setInstanca(instanca);
                String juzer = parametriSaKonzole.getSqlJuzer().getSqlJuzer();
                sqlLokal.setJuzer(juzer);
                String sifra = parametriSaKonzole.getSqlSifra().getSqlSifra();
                sqlLokal.setSifra(sifra);
                String oj = parametriSaKonzole.getOrgJed().getOrgJed();
                sqlLokal.setOj(oj);
                String brojKase = parametriSaKonzole.getKasa().getKasa();
                sqlLokal.setBrojKase(brojKase);
                String abdejtujeSeBazaStr = parametriSaKonzole.getAbdejtujeSeBaza().getAbdejtujeSeBaza();                
                // Updating defaults to true and is turned off only by the exact string "0". For
                // example, "1", "" or "false" all leave it true. A null string throws in
                // CompareTo, and the catch then returns false.
                sqlLokal.setAbdejtujeSeBaza(true);
                if (abdejtujeSeBazaStr.CompareTo("0") == 0)
                {
                    sqlLokal.setAbdejtujeSeBaza(false);
                }

                // setIme changes only the name; the numeric id stays whatever
                // procitajKonfiguraciju looked up.
                String jezik = parametriSaKonzole.getJezik().getJezik();
                this.jezik.setIme(jezik);

                String nacinPokretanja = parametriSaKonzole.getNacinPokretanja().getNacinPokretanja();
                this.nacinPokretanja.setNacin(nacinPokretanja);

                String tipStartera = parametriSaKonzole.getTipStartera().getTipStartera();
                this.tipStartera.setTip(tipStartera);

                // The console lists are stored by reference in tipStartera, so a later isprazni
                // clears the console's own list objects.
                ArrayList redosled = parametriSaKonzole.getRedosledStartera().getRedosledStartera();
                this.tipStartera.setRedosled(redosled);

                ArrayList restart = parametriSaKonzole.getRestart().getRestart();
                this.tipStartera.setZaRestartovanje(restart);

                String jalvaDexTipStartera = parametriSaKonzole.getGlupostJeNeogranicena().getGlupostJeNeogranicena();
                this.tipStartera.setJalvaDexTip(jalvaDexTipStartera);

                // putanjaAplikacijeIzXml is the live list inside instalacije, so writing into it
                // below changes the installation paths directly. The id list has the same length
                // because dodaj fills the lists together.
                ArrayList putanjaAplikacije = parametriSaKonzole.getPutanjaDoInstalacije().getPutanjaDoInstalacije();
                ArrayList putanjaAplikacijeIzXml = instalacije.getPutanjaAplikacije();
                ArrayList idApIzXml = instalacije.getId();
                // The console paths are paired with the restart ids by index. If there are fewer
                // paths than ids, indexing throws and the method returns false. Example: restart
                // ["7","9"], console paths ["pA","pB"], XML ids ["9","7"] leads to
                // installPath[1]="pA" and installPath[0]="pB".
                for (int i = 0; i < restart.Count; i++)
                {
                    String putanjaApp = putanjaAplikacije[i].ToString();
                    String idApl = restart[i].ToString();
                    int indeks = -1;
                    for (int j = 0; j < putanjaAplikacijeIzXml.Count; j++)
                    {
                        // IDs are compared as exact strings, and only the first matching
                        // Installation is updated, even if ids repeat.
                        if (idApIzXml[j].ToString() == idApl)
                        {
                            indeks = j; break;
                        }
                    }
                    if (indeks >= 0)
                    {
                        putanjaAplikacijeIzXml[indeks] = putanjaApp;
                    }
                    else
                    {
                        // A restart id with no matching Installation aborts the loop. Paths
                        // already replaced stay replaced, and verzijaPos is not assigned.
                        return false;
                    }                  
                }

                // Assigned before shortening, so the caller keeps the raw value when it has fewer
                // than three dots.
                verzijaPos = parametriSaKonzole.getVerzijaPosZaInstalaciju().getVerzijaPosZaInstalaciju();
                String novaVerzijaPlatforme = "";
                String verzijaZaCitanje = verzijaPos;
                int uzetaVerzijaTackiZarez = 0;
                int najNadjiTacku = verzijaZaCitanje.IndexOf(".");
                while (najNadjiTacku >= 0)
                {
                    uzetaVerzijaTackiZarez++;

                    if (uzetaVerzijaTackiZarez == 3)
                    {
                        novaVerzijaPlatforme += verzijaZaCitanje.Substring(0, najNadjiTacku);
                        break;
                    }
                    else
                    {
                        novaVerzijaPlatforme += verzijaZaCitanje.Substring(0, najNadjiTacku + 1);
                        verzijaZaCitanje = verzijaZaCitanje.Substring(najNadjiTacku + 1);
                        najNadjiTacku = verzijaZaCitanje.IndexOf(".");
                    }
                }
                // With fewer than three dots, for example "1.2.3", the counter stops at 2 and
                // verzijaPos stays unchanged.
                if (uzetaVerzijaTackiZarez >= 3)
                {
                    verzijaPos = novaVerzijaPlatforme;
                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the user, password and domain are replaced; uzimaSeIzBaze keeps the value read from
        /// useDataBase.
        /// </summary>
        public void prepakujSaPodacimaIzBaze(JuzeriIzBaze juzeriIzBaze)
        {
            String juzer = juzeriIzBaze.getJuzerAdmin();
            String sifra = juzeriIzBaze.getSifraAdmin();
            String domen = juzeriIzBaze.getDomenAdmin();
            juzerKomp.setJuzer(juzer);
            juzerKomp.setSifra(sifra);
            juzerKomp.setDomen(domen);
        }

        /// <summary>
        /// Stores a single integer under sifra; nothing in this class reads it from the XML.
        /// </summary>
        public class Preduzece
        {
            private int sifra;            

            public void setSifra(int sifra)
            {
                this.sifra = sifra;
            }

            public int getSifra()
            {
                return sifra;
            }
        }

        /// <summary>
        /// Holds the chosen language name and its id, along with the list of supported names and
        /// the default name.
        /// </summary>
        public class Jezik
        {
            private String ime = "";
            private int id;
            private ArrayList podrzaniJezici;
            /// <summary>
            /// Defaults to the shared default name; podrzanJezik does not check that it is in
            /// podrzaniJezici.
            /// </summary>
            private String podrazumevaniJezik = OpstiPribor.ListaJezika.podrazumevaniJezik;

            public void setIme(String ime)
            {
                this.ime = ime;
            }

            public String getIme()
            {
                return ime;
            }

            public void setId(int id)
            {
                this.id = id;
            }

            public int getId()
            {
                return id;
            }

            public void setPodrzaniJezici(ArrayList podrzaniJezici)
            {
                this.podrzaniJezici = podrzaniJezici;
            }

            public ArrayList getPodrzaniJezici()
            {
                return podrzaniJezici;
            }

            public void setPodrazumevaniJezik(String podrazumevaniJezik)
            {
                this.podrazumevaniJezik = podrazumevaniJezik;
            }

            public String getPodrazumevaniJezik()
            {
                return podrazumevaniJezik;
            }

            /// <summary>
            /// Fills the supported list at construction, so podrzanJezik can be called right away.
            /// </summary>
            public Jezik()
            {
                postaviPodrzaneJezike();
            }

            private void postaviPodrzaneJezike()
            {
                this.podrzaniJezici = new ArrayList();
                this.podrzaniJezici.Add(OpstiPribor.ListaJezika.PodrzaniJezici.serbianLatin);
                this.podrzaniJezici.Add(OpstiPribor.ListaJezika.PodrzaniJezici.serbianCir);
                this.podrzaniJezici.Add(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUS);
                this.podrzaniJezici.Add(OpstiPribor.ListaJezika.PodrzaniJezici.engleskiUK);
                this.podrzaniJezici.Add(OpstiPribor.ListaJezika.PodrzaniJezici.nemacki);
            }

            /// <summary>
            /// The id comes from the shared language list by name; the name is stored whether or
            /// not the lookup finds it.
            /// </summary>
            public void postavi(String ime)
            {
                this.ime = ime;
                this.id = OpstiPribor.ListaJezika.getListaJezika().nadjiIdJezikaPrekoNaziva(ime);
            }

            /// <summary>
            /// Clears the name and id but keeps the supported list and the default name.
            /// </summary>
            public void isprazni()
            {
                this.ime = "";
                this.id = 0;
            }

            /// <summary>
            /// Only checks for an empty name; a null name throws on Length.
            /// </summary>
            public bool ispravno(String ime)
            {
                if (ime.Length == 0)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Linear search using String.CompareTo, which is case-sensitive, so names must match
            /// exactly, including letter case. An empty podrzaniJezici returns false; one set to
            /// null through setPodrzaniJezici throws.
            /// </summary>
            public bool podrzanJezik(String jezik)
            {
                bool sePodrzava = false;
                for (int i = 0; i < podrzaniJezici.Count; i++)
                {
                    if (podrzaniJezici[i].ToString().CompareTo(jezik) == 0)
                    {
                        sePodrzava = true;
                        break;
                    }
                }
                return sePodrzava;
            }
        }

        public class NacinPokretanja
        {
            /// <summary>
            /// The mode string is kept exactly as read or passed in; nothing here checks it against
            /// allowed values.
            /// </summary>
            private String nacin = "";

            public void setNacin(String nacin)
            {
                this.nacin = nacin;
            }

            public String getNacin()
            {
                return nacin;
            }

            public NacinPokretanja() { }

            public void postavi(String nacin)
            {
                this.nacin = nacin;
            }

            public void isprazni()
            {
                this.nacin = "";
            }
        }

        /// <summary>
        /// Credentials read from the Credentials element. The database path through
        /// prepakujSaPodacimaIzBaze can overwrite the user, password and domain.
        /// </summary>
        public class JuzerKomp
        {
            private String juzer = "";
            private String sifra = "";
            private String domen = "";
            /// <summary>
            /// Filled from the useDataBase attribute and false after isprazni.
            /// </summary>
            private bool uzimaSeIzBaze;

            public void setJuzer(String juzer)
            {
                this.juzer = juzer;
            }

            public String getJuzer()
            {
                return juzer;
            }

            public void setSifra(String sifra)
            {
                this.sifra = sifra;
            }

            public String getSifra()
            {
                return sifra;
            }

            public void setDomen(String domen)
            {
                this.domen = domen;
            }

            public String getDomen()
            {
                return domen;
            }

            public void setUzimaSeIzBaze(bool uzimaSeIzBaze)
            {
                this.uzimaSeIzBaze = uzimaSeIzBaze;
            }

            public bool getUzimaSeIzBaze()
            {
                return uzimaSeIzBaze;
            }

            public void postavi(String juzer, String sifra, String domen, bool uzimaSeIzBaze)
            {
                this.juzer = juzer;
                this.sifra = sifra;
                this.domen = domen;
                this.uzimaSeIzBaze = uzimaSeIzBaze;
            }

            public void isprazni()
            {
                this.juzer = "";
                this.sifra = "";
                this.domen = "";
                this.uzimaSeIzBaze = false;
            }
        }

        /// <summary>
        /// Source folder, destination folder and destination computer, read from the Folders
        /// attributes or replaced one by one from the console.
        /// </summary>
        public class Folderi
        {
            private String izvorniFolder = "";
            private String odredisniFolder = "";
            private String odredisniKompjuter = "";

            public void setIzvorniFolder(String izvorniFolder)
            {
                this.izvorniFolder = izvorniFolder;
            }

            public String getIzvorniFolder()
            {
                return izvorniFolder;
            }

            public void setOdredisniFolder(String odredisniFolder)
            {
                this.odredisniFolder = odredisniFolder;
            }

            public String getOdredisniFolder()
            {
                return odredisniFolder;
            }

            public void setOdredisniKompjuter(String odredisniKompjuter)
            {
                this.odredisniKompjuter = odredisniKompjuter;
            }

            public String getOdredisniKompjuter()
            {
                return odredisniKompjuter;
            }

            public void postavi(String izvorniFolder, String odredisniFolder, String odredisniKompjuter)
            {
                this.izvorniFolder = izvorniFolder;
                this.odredisniFolder = odredisniFolder;
                this.odredisniKompjuter = odredisniKompjuter;
            }

            public void isprazni()
            {
                this.izvorniFolder = "";
                this.odredisniFolder = "";
                this.odredisniKompjuter = "";
            }
        }

        /// <summary>
        /// Local SQL settings from the Sql element. brojKase is filled from the till attribute and
        /// oj from orgUnit.
        /// </summary>
        public class SqlLokal
        {
            private String instancaBo = "";
            private String instanca = "";
            private String juzer = "";
            private String sifra = "";
            private String oj = "";
            private String brojKase = "";
            /// <summary>
            /// Filled from the updateHubiePos attribute when reading XML, and from the console
            /// "0"/other rule in prepakujSaParametrimaSaKonzole.
            /// </summary>
            private bool abdejtujeSeBaza;

            public void setInstancaBo(String instancaBo)
            {
                this.instancaBo = instancaBo;
            }

            public String getInstancaBo()
            {
                return instancaBo;
            }

            public void setInstanca(String instanca)
            {
                this.instanca = instanca;
            }

            public String getInstanca()
            {
                return instanca;
            }

            public void setJuzer(String juzer)
            {
                this.juzer = juzer;
            }

            public String getJuzer()
            {
                return juzer;
            }

            public void setSifra(String sifra)
            {
                this.sifra = sifra;
            }

            public String getSifra()
            {
                return sifra;
            }

            public void setOj(String oj)
            {
                this.oj = oj;
            }

            public String getOj()
            {
                return oj;
            }

            public void setBrojKase(String brojKase)
            {
                this.brojKase = brojKase;
            }

            public String getBrojKase()
            {
                return brojKase;
            }

            public void setAbdejtujeSeBaza(bool abdejtujeSeBaza)
            {
                this.abdejtujeSeBaza = abdejtujeSeBaza;
            }

            public bool getAbdejtujeSeBaza()
            {
                return abdejtujeSeBaza;
            }

            public void postavi(String instancaBo, String instanca, String juzer, String sifra, String oj, String brojKase, bool abdejtujeSeBaza)
            {
                this.instancaBo = instancaBo;
                this.instanca = instanca;
                this.juzer = juzer;
                this.sifra = sifra;
                this.oj = oj;
                this.brojKase = brojKase;
                this.abdejtujeSeBaza = abdejtujeSeBaza;
            }

            public void isprazni()
            {
                this.instancaBo = "";
                this.instanca = "";
                this.juzer = "";
                this.sifra = "";
                this.oj = "";
                this.brojKase = "";
                this.abdejtujeSeBaza = false;
            }
        }

        /// <summary>
        /// Starter type, starter order, ids to restart, and jalvaDexTip. The restart entries are
        /// matched against Installation ids when console paths are applied.
        /// </summary>
        public class TipStartera
        {
            /// <summary>
            /// The lists start empty and are replaced by reference in postavi and the setters.
            /// </summary>
            private String tip = "";
            private ArrayList redosled = new ArrayList();
            private ArrayList zaRestartovanje = new ArrayList();
            private String jalvaDexTip = "";

            public void setTip(String tip)
            {
                this.tip = tip;
            }

            public String getTip()
            {
                return tip;
            }

            public void setRedosled(ArrayList redosled)
            {
                this.redosled = redosled;
            }

            public ArrayList getRedosled()
            {
                return redosled;
            }

            public void setZaRestartovanje(ArrayList zaRestartovanje)
            {
                this.zaRestartovanje = zaRestartovanje;
            }

            public ArrayList getZaRestartovanje()
            {
                return zaRestartovanje;
            }

            public void setJalvaDexTip(String jalvaDexTip)
            {
                this.jalvaDexTip = jalvaDexTip;
            }

            /// <summary>
            /// Returns the value stored through setJalvaDexTip or postavi.
            /// </summary>
            public String getCedaVeljaTip()
            {
                return jalvaDexTip;
            }

            public void postavi(String tip, ArrayList redosled, ArrayList zaRestartovanje, String jalvaDexTip)
            {
                this.tip = tip;
                this.redosled = redosled;
                this.zaRestartovanje = zaRestartovanje;
                this.jalvaDexTip = jalvaDexTip;
            }

            /// <summary>
            /// Clears the current list objects in place instead of replacing them, so any list
            /// passed in earlier or obtained from a getter is emptied too.
            /// </summary>
            public void isprazni()
            {
                this.tip = "";
                this.redosled.Clear();
                this.zaRestartovanje.Clear();
                this.jalvaDexTip = "";
            }
        }

        /// <summary>
        /// Keeps one entry per Installation element as four parallel lists; index i in each list
        /// describes the same installation.
        /// </summary>
        public class Instalacije
        {
            private ArrayList putanja = new ArrayList();
            private ArrayList vrsta = new ArrayList();
            private ArrayList id = new ArrayList();
            private ArrayList putanjaAplikacije = new ArrayList();

            public void setPutanja(ArrayList putanja)
            {
                this.putanja = putanja;
            }

            public ArrayList getPutanja()
            {
                return putanja;
            }

            public void setVrsta(ArrayList vrsta)
            {
                this.vrsta = vrsta;
            }

            public ArrayList getVrsta()
            {
                return vrsta;
            }

            public void setId(ArrayList id)
            {
                this.id = id;
            }

            public ArrayList getId()
            {
                return id;
            }

            public void setPutanjaAplikacije(ArrayList putanjaAplikacije)
            {
                this.putanjaAplikacije = putanjaAplikacije;
            }

            public ArrayList getPutanjaAplikacije()
            {
                return putanjaAplikacije;
            }

            /// <summary>
            /// Appends to all four lists together, which keeps the index pairing that
            /// prepakujSaParametrimaSaKonzole relies on when it matches ids and replaces paths.
            /// </summary>
            public void dodaj(String putanja, String vrsta, String id, String putanjaAplikacije)
            {
                this.putanja.Add(putanja);
                this.vrsta.Add(vrsta);
                this.id.Add(id);
                this.putanjaAplikacije.Add(putanjaAplikacije);
            }

            /// <summary>
            /// Clears in place, so lists obtained earlier through the getters are emptied as well;
            /// using the setters with lists of different lengths would break the index pairing.
            /// </summary>
            public void isprazni()
            {
                putanja.Clear();
                vrsta.Clear();
                id.Clear();
                putanjaAplikacije.Clear();
            }
        }
    }
}
