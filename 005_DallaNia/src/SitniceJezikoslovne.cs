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
            // Created on the first request; every later call returns the same instance.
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
            // At most one branch appends, so an unsupported language code returns the empty string
            // rather than a fallback caption.
            string str = "";
            // jezik must not be null, because CompareTo is called on it. CompareTo uses the
            // current culture, so the match here is culture-sensitive, not ordinal.
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                str += "Упозорење";
            }
            else
                if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
                {
                    str += "Upozorenje";
                }
                else
                    if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
                    {
                        // US and UK English get the same caption.
                        str += "Warning"; // 7
                    }
                    else
                        if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
                        {
                            str += "Warning"; // 7
                        }
                        else
                            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
                            {
                                str += "*D Upozorenje"; // 13
                            }
            return str;
        }
        // info
        public string obavestenjeStr(string jezik)
        {
            // Same rules as upozorenjeStr: a null jezik throws and an unknown code gives "".
            string str = "";
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                str += "Обавештење";
            }
            else
                if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
                {
                    str += "Obaveštenje";
                }
                else
                    if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
                    {
                        str += "Information";
                    }
                    else
                        if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
                        {
                            str += "Information";
                        }
                        else
                            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
                            {
                                str += "*D Obaveštenje"; // 14
                            }
            return str;
        }
        // greska 
        public string greskaStr(string jezik)
        {
            // Same rules again. The trailing numbers in these methods are each caption's length in
            // characters, for example "Greška" is 6 and "Warning" is 7.
            string str = "";
            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianCir) == 0)
            {
                str += "Грешка";
            }
            else
                if (jezik.CompareTo(ListaJezika.PodrzaniJezici.serbianLatin) == 0)
                {
                    str += "Greška"; // 6
                }
                else
                    if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUS) == 0)
                    {
                        str += "Error"; // 5
                    }
                    else
                        if (jezik.CompareTo(ListaJezika.PodrzaniJezici.engleskiUK) == 0)
                        {
                            str += "Error"; // 5
                        }
                        else
                            if (jezik.CompareTo(ListaJezika.PodrzaniJezici.nemacki) == 0)
                            {
                                str += "*D Greška"; // 9
                            }
            return str;
        }
        #endregion
        #endregion
    }
}
