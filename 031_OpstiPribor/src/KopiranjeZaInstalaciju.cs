/*
 * Keeps one shared installation-copy helper: the application start folder, three parallel lists
 * describing installation entries (id, path, kind as text) and a fixed list of file names read
 * from GlobalneStatickeKonstante. Creating it through napraviInstancu first creates the nested
 * FajloviFolderiZaInstalaciju singleton with the same three list objects, so both hold references
 * to the caller's lists, not copies. The nested class then turns an ordered list of ids into four
 * aligned result lists, putting each matched entry's path into either a file slot or a folder
 * slot. Both singletons must be created before their getters return anything but null.
 */
namespace OpstiPribor
{
    public class KopiranjeZaInstalaciju
    {
        private string startniFolderAplikacije;
        private System.Collections.ArrayList idNizInstalacije;
        private System.Collections.ArrayList putanjaNizInstalacije;
        private System.Collections.ArrayList vrstaNizInstalacije;

        private static KopiranjeZaInstalaciju кopiranjeZaInstalaciju;

        public void setStartniFolderAplikacije(string startniFolderAplikacije)
        {
            this.startniFolderAplikacije = startniFolderAplikacije;
        }
        public string getStartniFolderAplikacije()
        {
            return startniFolderAplikacije;
        }
        public void setIdNizInstalacije(System.Collections.ArrayList idNizInstalacije)
        {
            this.idNizInstalacije = idNizInstalacije;
        }
        public System.Collections.ArrayList getIdNizInstalacije()
        {
            return idNizInstalacije;
        }
        public void setPutanjaNizInstalacije(System.Collections.ArrayList putanjaNizInstalacije)
        {
            this.putanjaNizInstalacije = putanjaNizInstalacije;
        }
        public System.Collections.ArrayList getPutanjaNizInstalacije()
        {
            return putanjaNizInstalacije;
        }
        public void setVrstaNizInstalacije(System.Collections.ArrayList vrstaNizInstalacije)
        {
            this.vrstaNizInstalacije = vrstaNizInstalacije;
        }
        public System.Collections.ArrayList getVrstaNizInstalacije()
        {
            return vrstaNizInstalacije;
        }
        public void setSpisakFajlovaZaKopiranje(System.Collections.ArrayList spisakFajlovaZaKopiranje)
        {
            this.spisakFajlovaZaKopiranje = spisakFajlovaZaKopiranje;
        }
        public System.Collections.ArrayList getSpisakFajlovaZaKopiranje()
        {
            return spisakFajlovaZaKopiranje;
        }
        /// <summary>
        /// Initialised here so it already exists when the constructor calls
        /// napraviSpisakFajlovaZaKopiranje, since field initialisers run before the constructor
        /// body; the setter replaces this list with the caller's object.
        /// </summary>
        private System.Collections.ArrayList spisakFajlovaZaKopiranje = new System.Collections.ArrayList();

        /// <summary>
        /// Runs in a fixed order: the nested singleton is created first (a no-op if it already
        /// exists, in which case it keeps its earlier lists), then the references are stored and
        /// the fixed file list is filled.
        /// </summary>
        private KopiranjeZaInstalaciju(string startniFolderAplikacije, System.Collections.ArrayList idNizInstalacije,
            System.Collections.ArrayList putanjaNizInstalacije, System.Collections.ArrayList vrstaNizInstalacije)
        {
            FajloviFolderiZaInstalaciju.napraviInstancu(idNizInstalacije, putanjaNizInstalacije, vrstaNizInstalacije);
            this.startniFolderAplikacije = startniFolderAplikacije;
            this.idNizInstalacije = idNizInstalacije;
            this.putanjaNizInstalacije = putanjaNizInstalacije;
            this.vrstaNizInstalacije = vrstaNizInstalacije;
            napraviSpisakFajlovaZaKopiranje();
        }
        /// <summary>
        /// Only the first call builds the instance; later calls ignore their arguments, so changing
        /// the lists afterwards needs the setters.
        /// </summary>
        public static void napraviInstancu(string startniFolderAplikacije, System.Collections.ArrayList idNizInstalacije,
            System.Collections.ArrayList putanjaNizInstalacije, System.Collections.ArrayList vrstaNizInstalacije)
        {
            if (кopiranjeZaInstalaciju == null)
            {
                кopiranjeZaInstalaciju = new KopiranjeZaInstalaciju(startniFolderAplikacije, idNizInstalacije,
                    putanjaNizInstalacije, vrstaNizInstalacije);
            }
        }
        /// <summary>
        /// Returns null until napraviInstancu has run.
        /// </summary>
        public static KopiranjeZaInstalaciju getPriborZaKopiranje()
        {
            return кopiranjeZaInstalaciju;
        }
        /// <summary>
        /// Appends six names in a fixed order; it runs once, from the constructor, so the list
        /// starts with exactly these entries.
        /// </summary>
        private void napraviSpisakFajlovaZaKopiranje()
        {
            spisakFajlovaZaKopiranje.Add(GlobalneStatickeKonstante.imeEpInstall);
            spisakFajlovaZaKopiranje.Add(GlobalneStatickeKonstante.xmlConfigNameEpInstal);
            spisakFajlovaZaKopiranje.Add(GlobalneStatickeKonstante.mreznoKopiranjeFajlovaDLL);
            spisakFajlovaZaKopiranje.Add(GlobalneStatickeKonstante.OpstiPriborDLL);
            spisakFajlovaZaKopiranje.Add(GlobalneStatickeKonstante.InteropIWshRuntimeLibraryDLL);
            spisakFajlovaZaKopiranje.Add(GlobalneStatickeKonstante.InteropNetFwTypeLibDLL);
        }
        
        /// <summary>
        /// Resolves installation ids to copy paths; its three source lists are read in parallel, so
        /// entry j is idNizInstalacije[j], putanjaNizInstalacije[j] and vrstaNizInstalacije[j].
        /// </summary>
        public class FajloviFolderiZaInstalaciju
        {
            private System.Collections.ArrayList idNizInstalacije;
            private System.Collections.ArrayList putanjaNizInstalacije;
            private System.Collections.ArrayList vrstaNizInstalacije;

            private static FajloviFolderiZaInstalaciju fajloviFolderiZaInstalaciju;

            /// <summary>
            /// The result-list setters swap in another list object;
            /// nadjiPutanjeInstalacijaZaKopiranje clears and fills whichever lists are current when
            /// it runs.
            /// </summary>
            public void setIdInstalacije(System.Collections.ArrayList idInstalacije)
            {
                this.idInstalacije = idInstalacije;
            }
            public System.Collections.ArrayList getIdInstalacije()
            {
                return idInstalacije;
            }
            public void setPutanjeFolderaZaKopiranje(System.Collections.ArrayList putanjeFolderaZaKopiranje)
            {
                this.putanjeFolderaZaKopiranje = putanjeFolderaZaKopiranje;
            }
            public System.Collections.ArrayList getPutanjeFolderaZaKopiranje()
            {
                return putanjeFolderaZaKopiranje;
            }
            public void setPutanjeFajlovaZaKopiranje(System.Collections.ArrayList putanjeFajlovaZaKopiranje)
            {
                this.putanjeFajlovaZaKopiranje = putanjeFajlovaZaKopiranje;
            }
            public System.Collections.ArrayList getPutanjeFajlovaZaKopiranje()
            {
                return putanjeFajlovaZaKopiranje;
            }
            public void setVrstaInstalacije(System.Collections.ArrayList vrstaInstalacije)
            {
                this.vrstaInstalacije = vrstaInstalacije;
            }
            public System.Collections.ArrayList getVrstaInstalacije()
            {
                return vrstaInstalacije;
            }
            /// <summary>
            /// These four result lists stay aligned: position k in each describes the same matched
            /// entry, with an empty string in whichever path list does not apply.
            /// </summary>
            private System.Collections.ArrayList idInstalacije = new System.Collections.ArrayList();
            private System.Collections.ArrayList putanjeFolderaZaKopiranje = new System.Collections.ArrayList();
            private System.Collections.ArrayList putanjeFajlovaZaKopiranje = new System.Collections.ArrayList();
            private System.Collections.ArrayList vrstaInstalacije = new System.Collections.ArrayList();

            private FajloviFolderiZaInstalaciju(System.Collections.ArrayList idNizInstalacije,
                System.Collections.ArrayList putanjaNizInstalacije,
                System.Collections.ArrayList vrstaNizInstalacije)
            {
                this.idNizInstalacije = idNizInstalacije;
                this.putanjaNizInstalacije = putanjaNizInstalacije;
                this.vrstaNizInstalacije = vrstaNizInstalacije;
            }
            public static void napraviInstancu(System.Collections.ArrayList idNizInstalacije,
                System.Collections.ArrayList putanjaNizInstalacije, System.Collections.ArrayList vrstaNizInstalacije)
            {
                if (fajloviFolderiZaInstalaciju == null)
                {
                    fajloviFolderiZaInstalaciju = new FajloviFolderiZaInstalaciju(idNizInstalacije,
                        putanjaNizInstalacije, vrstaNizInstalacije);
                }
            }

            public static FajloviFolderiZaInstalaciju getFajloviFolderiZaInstalaciju()
            {
                return fajloviFolderiZaInstalaciju;
            }

            /// <summary>
            /// Rebuilds the results in the order of redosledIdInstalacije, comparing ids by their
            /// ToString text. Example: ids [A, B, C], kinds [Fajl, Folder, unrecognised], order [C,
            /// A, Z, B] gives ids [A, B], file paths [pathA, ""], folder paths ["", pathB]; C is
            /// skipped for its kind and Z because it is not found.
            /// </summary>
            public void nadjiPutanjeInstalacijaZaKopiranje(System.Collections.ArrayList redosledIdInstalacije)
            {
                // Clearing first keeps a repeated call from appending to the previous result.
                isprazni();

                for (int i = 0; i < redosledIdInstalacije.Count; i++)
                {
                    string idInstalacijeTemp = redosledIdInstalacije[i].ToString();
                    // -1 marks an id that is not in idNizInstalacije.
                    int indexInstalTemp = -1;

                    for (int j = 0; j < idNizInstalacije.Count; j++)
                    {
                        string idInstalacije1 = idNizInstalacije[j].ToString();
                        if (idInstalacije1.CompareTo(idInstalacijeTemp) == 0)
                        {
                            indexInstalTemp = j;
                            // Stopping at the first hit means a duplicated id always resolves to
                            // its earliest position.
                            break;
                        }
                    }

                    // An id with no match is skipped silently, so the results can be shorter than
                    // the requested order.
                    if (indexInstalTemp >= 0)
                    {
                        string idInstalacije2 = idNizInstalacije[indexInstalTemp].ToString();
                        string putanja = putanjaNizInstalacije[indexInstalTemp].ToString();
                        // Reads the path and kind at the same index as the id, so the path and
                        // kind lists must be at least as long as the id list or this indexing
                        // throws.
                        VrstaInstalacija.VrstaInstall vrstaInstalacije =
                            VrstaInstalacija.VrstaInstallKaraktNazivi.NadjiOznakuVrstaInstall(
                                vrstaNizInstalacije[indexInstalTemp].ToString());

                        // Each branch adds to both path lists so they grow together.
                        if (vrstaInstalacije == VrstaInstalacija.VrstaInstall.Fajl)
                        {
                            putanjeFajlovaZaKopiranje.Add(putanja);
                            putanjeFolderaZaKopiranje.Add("");
                        }
                        else if (vrstaInstalacije == VrstaInstalacija.VrstaInstall.Folder)
                        {
                            putanjeFajlovaZaKopiranje.Add("");
                            putanjeFolderaZaKopiranje.Add(putanja);
                        }
                        //000564 za konfigu i instalaciju, za SQL bazu nije snimao folder koji treba da se 
                        //kopira u folder samog konfigu
                        else if (vrstaInstalacije == VrstaInstalacija.VrstaInstall.SqlSkript)
                        {
                            // SQL script entries are stored like folders: their path goes in the
                            // folder list.
                            putanjeFajlovaZaKopiranje.Add("");
                            putanjeFolderaZaKopiranje.Add(putanja);
                        }
                        else
                        {
                            // An unrecognised kind adds nothing to any list, keeping all four
                            // aligned.
                            continue;
                        }

                        // Reached only after a path branch, so id and kind are appended in step
                        // with the paths; the kind is stored as the parsed enum value, not the
                        // source text.
                        idInstalacije.Add(idInstalacije2);
                        this.vrstaInstalacije.Add(vrstaInstalacije);
                    }
                    
                }
            }

            private void isprazni()
            {
                idInstalacije.Clear();
                putanjeFolderaZaKopiranje.Clear();
                putanjeFajlovaZaKopiranje.Clear();
                vrstaInstalacije.Clear();
            }
        }

    }
}
