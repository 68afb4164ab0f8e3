namespace OpstiPribor
{
    /// <summary>
    /// Single instance through napraviInstancu. The getter returns null before that has run.
    /// </summary>
    public class KopiranjeFoldera
    {
        private static KopiranjeFoldera kopiranjeFoldera;

        //funckiije koje moze da koristi klijent
        //konstruktor
        private KopiranjeFoldera() { }

        //kreiranje instance
        public static void napraviInstancu()
        {
            if (kopiranjeFoldera == null)
            {
                kopiranjeFoldera = new KopiranjeFoldera();
            }
        }

        //get instance
        public static KopiranjeFoldera getKopiranjeFoldera()
        {
            return kopiranjeFoldera;
        }
        /// <summary>
        /// Recursively adds every file under putanjaPuna to spisakFajlovaOdakle and its target path
        /// to spisakFajlovaKuda at the same index. A folder's files come before its subfolders, and
        /// empty folders add nothing. Errors from Directory calls propagate to the caller.
        /// </summary>
        public void NadjiSpisakFajlovaUFolderu(System.Collections.ArrayList spisakFajlovaOdakle, System.Collections.ArrayList spisakFajlovaKuda,
            int duzStartnePutanje, string odrediste, string putanjaPuna)
        {
            string[] spisakFajlova = System.IO.Directory.GetFiles(putanjaPuna);
            foreach (string putanja in spisakFajlova)
            {
                // duzStartnePutanje is the length of the root prefix cut from each source path.
                // For example, root "C:\A" has length 4, so file "C:\A\b\c.txt" with odrediste
                // "D:\X" gives "D:\X\b\c.txt". No separator is inserted, so the remainder has to
                // start with one.
                string izvPutanja = putanja.Substring(duzStartnePutanje);
                string novaPutanja = odrediste + izvPutanja;
                spisakFajlovaOdakle.Add(putanja);
                spisakFajlovaKuda.Add(novaPutanja);
            }

            string[] spisakFoldera =
                System.IO.Directory.GetDirectories(putanjaPuna);
            foreach (string novaPutanja in spisakFoldera)
            {
                NadjiSpisakFajlovaUFolderu(spisakFajlovaOdakle, spisakFajlovaKuda, duzStartnePutanje, odrediste, novaPutanja);
            }//for sva sporedna polje

            return;
        }

        //002700 - 009400 sledece dve funkcije se razlikuju samo po tome sto ova nudi 
        //dodatnu polja idFoldera i pripadajuce im putanje tog foldera u spisak.
        // ovo za sada nije potrebno, ali sam napravio
        // tako da ima spremnu funkciju za buducu potrebu 
        //(korisnik moze da kreira prazne foldere)
        public void NadjiSpisakFajlovaUFolderu(System.Collections.ArrayList spisakFajlova, string putanja)
        {
            string[] niz = System.IO.Directory.GetFiles(putanja);
            for (int i = 0; i < niz.Length; i++)
            {
                spisakFajlova.Add(niz[i]);
            }

            string[] spisakFoldera =
                System.IO.Directory.GetDirectories(putanja);
            foreach (string novaPutanja in spisakFoldera)
            {
                NadjiSpisakFajlovaUFolderu(spisakFajlova, novaPutanja);
            }//for sva sporedna polje

            return;
        }
        /// <summary>
        /// Adds the folder path itself before its contents, so empty folders also appear in the
        /// list.
        /// </summary>
        public void NadjiSpisakFajlovaIFolderaUFolderu(System.Collections.ArrayList spisakFajlovaIFoldera,
            string putanja)
        {
            spisakFajlovaIFoldera.Add(putanja);
                        
            string[] niz = System.IO.Directory.GetFiles(putanja);
            for (int i = 0; i < niz.Length; i++)
            {
                spisakFajlovaIFoldera.Add(niz[i]);

            }

            string[] spisakFoldera =
                System.IO.Directory.GetDirectories(putanja);
            foreach (string novaPutanja in spisakFoldera)
            {
                NadjiSpisakFajlovaIFolderaUFolderu(spisakFajlovaIFoldera, novaPutanja);
            }//for sva sporedna polje

            return;
        }
    }
}
