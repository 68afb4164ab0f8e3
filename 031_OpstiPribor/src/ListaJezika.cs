/*
 * Keeps the program's supported languages: a nested class giving each language a name, a Windows
 * locale number and a program ID, one shared instance holding the list of names, and a lookup from
 * name to program ID. The list, the default and the lookup all read the same nested fields, so a
 * new language has to be added to the nested class, the list and the lookup.
 */
using System;
using System.Collections;

namespace OpstiPribor
{
    public class ListaJezika
    {
        private static ListaJezika listaJezika = null;       
        /// <summary>
        /// Copies the name at type initialization; reassigning engleskiUS later does not change
        /// this default.
        /// </summary>
        public static string podrazumevaniJezik = ListaJezika.PodrzaniJezici.engleskiUS;

        /// <summary>
        /// The strings are read when the single instance is created, so later changes to the nested
        /// fields do not reach this list.
        /// </summary>
        private ArrayList listaPodrzanihJezika = new ArrayList() { ListaJezika.PodrzaniJezici.serbianCir, ListaJezika.PodrzaniJezici.serbianLatin, ListaJezika.PodrzaniJezici.engleskiUS, 
            ListaJezika.PodrzaniJezici.engleskiUK, ListaJezika.PodrzaniJezici.nemacki };

        
        /// <summary>
        /// Program IDs are 1, 2, 4, 5 and 6; none is 0, which the lookup returns for an unknown
        /// name.
        /// </summary>
        public class PodrzaniJezici
        {
            // lokalni brojevi koje dodeljuje microsoft
            public static string serbianCir = "SerbianCyrillic";
            public static int serbianCyrillicLCID = 3098;           
            public static int serbianCyrillicID = 5;

            public static string serbianLatin = "SerbianLatin";
            public static int SerbianLatinLCID = 2074;        
            public static int serbianLatinID = 4;

            public static string engleskiUS = "EnglishUS";
            public static int engleskiUSLCID = 1033;
            public static int englenskiUSID = 2;

            public static string engleskiUK = "EnglishUK";
            public static int engleskiUKLCID = 2057;          
            public static int engleskiGBID = 1;

            public static string nemacki = "German";
            public static int nemackiLCID = 1031;
            public static int nemackiID = 6;
        }

        #region Konstruktor

        private ListaJezika() { 
        
        }

        public static ListaJezika getListaJezika() {

            if (listaJezika == null) {
                listaJezika = new ListaJezika();            
            }

            return listaJezika;
        }

        #endregion

        /// <summary>
        /// Returns the same list object every time, so an item added or removed by a caller changes
        /// it for every other user of the shared instance.
        /// </summary>
        public ArrayList getListaPodrzanihJezika() {
            return listaPodrzanihJezika;
        }

        public int nadjiIdJezikaPrekoNaziva(string imeJezika) {
            // vrsim poredjenje u ovom slucaju ne uzimam nikad lcid vec samo id

            int id = 0;

            // Matching is exact and case-sensitive: "EnglishUS" gives 2, while "englishus" or an
            // unknown name falls through to 0; a null name throws.
            if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0) { 
            
                id = ListaJezika.PodrzaniJezici.serbianCyrillicID;
            
            }else if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0) { 
            
                id = ListaJezika.PodrzaniJezici.serbianLatinID;
            
            }else if(imeJezika.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0){ 
            
                id = ListaJezika.PodrzaniJezici.englenskiUSID;
            
            }
            else if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
            {

                id = ListaJezika.PodrzaniJezici.engleskiGBID;

            }
            else if (imeJezika.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0) { 
            
                id = ListaJezika.PodrzaniJezici.nemackiID;
            
            }

            return id;
        }//nadjiIdJezikaPrekoNaziva


    }
}
