/*
 * Reads a text log file and turns each nonblank line into one entry spread over three parallel
 * lists: an optional timestamp, a prefix before the first colon, and the remaining text.
 * spremiZaLogUbazi drives the flow: preuzmiIzLogFajla loads and trims the lines and raises a flag
 * for lines ending in "CODE:0001", nadjiDatumItekstReda together with konvertujUDatumVreme splits
 * off a bracketed timestamp, and dodaj appends to all three lists at once. The same index in
 * datumVreme, opisi and zapisi describes the same log line. Entries build up across calls until
 * isprazni clears them.
 */
using System;
using System.Collections;
using System.IO;

namespace DallaNia
{
    public class SqlLog
    {
        // polja konstanti
        private const string dvoTacka = ":";
        private const string tacka = ".";
        private const string levaZagr = "[";
        private const string desnaZagr = "]";
        private const string blanko = " ";

        #region *** polja private
        /// <summary>
        /// Holds DateTime? values, with null when a line had no timestamp that could be parsed; it
        /// stays index-aligned with opisi and zapisi.
        /// </summary>
        private ArrayList datumVreme = new ArrayList();
        /// <summary>
        /// Holds the prefix text before the first colon, or null when the line had no colon.
        /// </summary>
        private ArrayList opisi = new ArrayList();
        private ArrayList zapisi = new ArrayList();
        #endregion

        #region arr accesori
        /// <summary>
        /// The list passed in is stored itself, so later additions made by dodaj and clearing by
        /// isprazni also show in the caller's list.
        /// </summary>
        public void setDatumVreme(ArrayList datumVreme)
        {
            this.datumVreme = datumVreme;
        }
        public ArrayList getDatumVreme()
        {
            return datumVreme;
        }
        public void setOpisi(ArrayList opisi)
        {
            this.opisi = opisi;
        }
        public ArrayList getOpisi()
        {
            return opisi;
        }
        public void setZapisi(ArrayList zapisi)
        {
            this.zapisi = zapisi;
        }
        public ArrayList getZapisi()
        {
            return zapisi;
        }
        #endregion 
        public SqlLog()
		{ 		}
        // punjenje iz logum u bazu podataka
        public void spremiZaLogUbazi(string putanjaDoLogFajla,
                                      ref bool postojiCode0001)
        {
            // (1.1) čitanje podataka iz log fajla
            ArrayList redovi = preuzmiIzLogFajla(putanjaDoLogFajla,
                                                   ref postojiCode0001);
            // (1.2) obrada podataka iz logu
            //       formiranje datuma, vremena i texta
            for (int i = 0; i < redovi.Count; i++)
            { 
                // Each line goes through timestamp extraction and is then stored as exactly one
                // entry.
                string red = redovi[i].ToString();
                // The timestamp and text are reset for every line, so a line with no timestamp it
                // can parse is stored with a null timestamp and its full text.
                DateTime? datumVreme = null;
                string tekstReda = "";

                nadjiDatumItekstReda(red,
                                          ref datumVreme, ref tekstReda);
            
                // formiranje log sloga 
                dodaj(datumVreme, tekstReda);
            }
        }
        #region traženje datuma, vremena i teksta u logu
        private void nadjiDatumItekstReda(string red,
                 ref DateTime? datumVreme, ref string tekstReda)
        {
            // Only a line that begins with "[" can carry a timestamp; any other line becomes text
            // as a whole.
            if (!red.StartsWith(levaZagr))
            {
                tekstReda = red;
                return;
            }
            // nadji zatvorenu zagradu
            int i = red.IndexOf(desnaZagr);
            // A "[" with no "]" anywhere in the line leaves the whole line as text.
            if (i < 0)
            {
                tekstReda = red;
                return;
            }
            // izaberi datum i vreme
            string datumVremeStr = red.Substring(1, i - 1);
            // The text between the first "[" and the first "]" is parsed. For example, in "[ab] x"
            // the "]" is at index 3, so Substring(1, 2) gives "ab".
            datumVreme = konvertujUDatumVreme(datumVremeStr);
            // If parsing fails, the text keeps the brackets as well. On success the text is
            // everything after "]", including its leading space, which dodaj trims later.
            if (datumVreme == null)
            {
                tekstReda = red;
                return;
            }
            // izaberi tekst reda
            tekstReda = red.Substring(i + 1);
        }
        /// <summary>
        /// Expects "&lt;date&gt; &lt;time&gt;", where the date has parts split by dots and the time
        /// has parts split by colons. Any failed check or parse returns null, and nothing throws
        /// out of this method.
        /// </summary>
        private DateTime? konvertujUDatumVreme(string datumVremeStr)
        {
            DateTime? result = null;

            // Only the first space splits date from time, so any further spaces stay inside the
            // time part and make its parse fail.
            int i = datumVremeStr.IndexOf(blanko);
            if (i < 0)
            {
                return null;
            }
            string datumStr = datumVremeStr.Substring(0, i);
            string vremeStr = datumVremeStr.Substring(i + 1);
            // proveri format strega
            int prvaTacka = datumStr.IndexOf(tacka);
            int poslednjaTacka = datumStr.LastIndexOf(tacka);
            if (prvaTacka < 0 || poslednjaTacka < 0
                 || prvaTacka == poslednjaTacka)
            {
                return null;
            }
            int prvaDvoTacka = vremeStr.IndexOf(dvoTacka);
            int poslednjaDvoTacka = vremeStr.LastIndexOf(dvoTacka);
            // The same two-separator rule applies to the colons in the time part.
            if (prvaDvoTacka < 0 || poslednjaDvoTacka < 0 || prvaDvoTacka == poslednjaDvoTacka)
            {
                return null;
            }
            // nadji delove datetime-a
            // datum
            string godinaStr = datumStr.Substring(0, prvaTacka);
            string mesecStr = datumStr.Substring(prvaTacka + 1, poslednjaTacka - prvaTacka - 1);
            string danStr = datumStr.Substring(poslednjaTacka + 1);
            // u int-ove
            int dan, mesec, godina;
            try
            {
                // The part before the first dot is stored in dan and the part after the last dot
                // in godina, so the date is read in the order day.month.year.
                dan = Int32.Parse(godinaStr);
            }
            catch
            {
                return null;
            }
            try
            {
                mesec = Int32.Parse(mesecStr);
            }
            catch
            {
                return null;
            }
            try
            {
                godina = Int32.Parse(danStr);
            }
            catch
            {
                return null;
            }
            // vreme
            string casStr = vremeStr.Substring(0, prvaDvoTacka);
            string minutStr = vremeStr.Substring(prvaDvoTacka + 1, poslednjaDvoTacka - prvaDvoTacka - 1);
            string sekundStr = vremeStr.Substring(poslednjaDvoTacka + 1);
            // u int-ove
            int cas, minut, sekunda;
            try
            {
                cas = Int32.Parse(casStr);
            }
            catch
            {
                return null;
            }
            try
            {
                minut = Int32.Parse(minutStr);
            }
            catch
            {
                return null;
            }
            try
            {
                sekunda = Int32.Parse(sekundStr);
            }
            catch
            {
                return null;
            }
            // u datetime
            try
            {
                // The DateTime constructor throws for parts out of range, such as month 13, hour
                // 24 or year 0. That exception is caught and turned into null.
                result = new DateTime(godina, mesec, dan,
                                       cas, minut, sekunda);
            }
            catch
            {
                return null;
            }
            return result;
        }
        #endregion
        #region dopuna atributa na osnovu logfajla
        /// <summary>
        /// Returns the trimmed, nonblank lines in file order. postojiCode0001 is only ever set to
        /// true here, so the caller must set its starting value.
        /// </summary>
        private ArrayList preuzmiIzLogFajla(string putanjaDoLogFajla,
                                              ref bool postojiCode0001)
    	{
            ArrayList result = new ArrayList();

            // An exception while opening the file, such as a missing path or denied access, is
            // swallowed and gives an empty list. An exception during reading returns the lines
            // gathered up to that point.
            try
            {
                // čitanje
                StreamReader streamReader = new StreamReader(putanjaDoLogFajla);

                try
                {
                    while (streamReader.Peek() >= 0)
                    {
                        string linija = streamReader.ReadLine();
                        // Lines are trimmed before the blank check, so lines with only whitespace
                        // are skipped and never reach the three lists.
                        linija = linija.Trim();
                        if (linija.Length == 0)
                        {
                            continue;
                        }
                        // The trimmed line must end with "CODE:0001" exactly. The line is still
                        // added to the result like any other.
                        if (linija.EndsWith("CODE:0001"))
                        {
                            postojiCode0001 = true;
                        }
                        result.Add(linija);
                    }
                    streamReader.Close();
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Splits one line's text into prefix and text and appends one element to each of the three
        /// lists, which keeps them aligned.
        /// </summary>
        private void dodaj(DateTime? datumVreme, string tekstReda)
        {
            // logika adminostracije:
            // jedan red adminoctracije je u formatu
            // <operacija>:<tekst operacije>

            // procitao pojedini red adminoctracije
            string red = tekstReda;
            red = red.Trim();
            // nadji prefiks do dve tacke
            string prefiks = null;
            string tekst = "";
            // Only the first colon splits the line. When the timestamp failed to parse, that colon
            // can lie inside the bracket: "[x 10:20] y" gives the prefix "[x 10" and the text "20]
            // y".
            int pozicijaDvoTacke = red.IndexOf(dvoTacka);
            if (pozicijaDvoTacke >= 0)
            {
                prefiks = red.Substring(0, pozicijaDvoTacke);
                prefiks = prefiks.Trim();
                tekst = red.Substring(pozicijaDvoTacke + 1);
                tekst = tekst.Trim();
            }
            else
            { // nedefinisani format
                // Without a colon the prefix stays null and the whole trimmed line becomes the
                // text.
                tekst = red;
                tekst = tekst.Trim();
            }
            // nuspunjeni vrednosti atributa log
            this.datumVreme.Add(datumVreme);
            opisi.Add(prefiks);
            zapisi.Add(tekst);
        }
        #endregion
        /// <summary>
        /// Clears all three lists together so they stay aligned. Because the setters store the
        /// caller's lists themselves, those lists are emptied as well.
        /// </summary>
        public void isprazni()
        {
            datumVreme.Clear();
            opisi.Clear();
            zapisi.Clear();
        }
    }
}
