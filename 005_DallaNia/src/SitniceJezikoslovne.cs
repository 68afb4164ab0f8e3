/*
 * Supplies message-box title words (warning, information, error) in the caller's chosen language
 * and script, through one shared instance that is created on first use. A caller gets the instance
 * from getSitniceJezikoslovne and passes a language code to upozorenjeStr, obavestenjeStr or
 * greskaStr. Each of these compares the code in turn against the ListaJezika.PodrzaniJezici
 * constants and returns the title for the first one that is equal. A code that matches none of
 * them gives an empty title; the class keeps no other state.
 */
using System;
using OpstiPribor;

namespace DallaNia
{
    // (s1) singleton klasa
    public class SitniceJezikoslovne
    {
        // (s1) polje singleton klase
        static SitniceJezikoslovne sitniceJezikoslovne;

        // (s1) konstruktor je privatni
        private SitniceJezikoslovne()
        { 
        }
        // (s1) metoda singleton klase
        public static SitniceJezikoslovne getSitniceJezikoslovne()
        {
            // The instance is built on the first call only, and every later call returns that same
            // object, so the private constructor runs at most once through this path.
            if (sitniceJezikoslovne == null)
            {
                sitniceJezikoslovne = new SitniceJezikoslovne();
            }
            return sitniceJezikoslovne; 
        }
        #region *** accesori
        // provera za sve vidove naditnica pisanim u odgovarajucoj varijanti pisma i jezika
        // prva letra je dosta isticanja reci cija je ovo radna celina
        #region *** naslovi prozora u odgovarajucem jeziku i pismu
        // upozorenje 
        public string upozorenjeStr(string jezik)
        {
            // The title stays empty when jezik equals none of the five supported codes; a null
            // jezik throws a NullReferenceException at the first CompareTo.
            string naslov = "";
            // Checks run in a fixed order: serbianCir, serbianLatin, engleskiUS, engleskiUK,
            // nemacki. The first constant for which CompareTo gives 0 wins, so if two constants
            // held the same value only the earlier branch could be reached.
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                naslov += "Упозорење";
            }
            else
                if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
                {
                    naslov += "Upozorenje";
                }
                else
                    if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
                    {
                        // US and UK English give the same word here and in the other two methods.
                        naslov += "Warning"; // 7
                    }
                    else
                        if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
                        {
                            naslov += "Warning"; // 7
                        }
                        else
                            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
                            {
                                // The nemacki branch returns the Serbian Latin word with a "*D"
                                // prefix.
                                naslov += "*D Upozorenje"; // 13
                            }
            return naslov;
        }
        // info
        public string obavestenjeStr(string jezik)
        {
            // Same selection order and the same empty result for an unknown code as in
            // upozorenjeStr.
            string naslov = "";
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                naslov += "Обавештење";
            }
            else
                if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
                {
                    naslov += "Obaveštenje";
                }
                else
                    if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
                    {
                        naslov += "Information";
                    }
                    else
                        if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
                        {
                            naslov += "Information";
                        }
                        else
                            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
                            {
                                naslov += "*D Obaveštenje"; // 14
                            }
            return naslov;
        }
        // greska 
        public string greskaStr(string jezik)
        {
            // Same selection order and the same empty result for an unknown code as in
            // upozorenjeStr.
            string naslov = "";
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                naslov += "Грешка";
            }
            else
                if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
                {
                    naslov += "Greška"; // 6
                }
                else
                    if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
                    {
                        naslov += "Error"; // 5
                    }
                    else
                        if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
                        {
                            naslov += "Error"; // 5
                        }
                        else
                            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
                            {
                                naslov += "*D Greška"; // 9
                            }
            return naslov;
        }
        #endregion
        #endregion
    }
}
