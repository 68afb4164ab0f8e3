/*
 * Holds fixed user-facing texts. Messages keeps PIN-validation and setup-file error texts, plus
 * the number 1500, which matches the L-PFR code "1500" that LpfrMessage maps to PinCodeRequired.
 * MessagesPrinter exposes a fixed list of Serbian printer and dialog texts.
 */
using System;
using System.Resources;
using System.Collections.Generic;
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    class Messages
    {
        /// <summary>
        /// These fields are static but not readonly, so any code in the assembly can reassign them.
        /// PinValidatorPfr reads their current values when it builds its errors.
        /// </summary>
        internal static string ERR_MSG_PIN_LEN = "Format PIN nije korektan (mora biti 4-cifreni broj)";
        internal static string ERR_MSG_PIN_NONNEGATIVE = "Format PIN nije korektan (ne može biti negativan)";
        internal static string ERR_MSG_CONFIG_READ_XMLEXCEPTION = "Setup file does not contain well-formed xml.";
        internal static string ERR_MSG_CONFIG_READ_FILENOTFOUND = "Setup file has not been found.";
        internal static string ERR_MSG_CONFIG_READ_IOEXCEPTION = "IOException has been detected while attempting to read the setup file.";
        internal static string ERR_MSG_CONFIG_READ_UnauthorizedAccessException = "UnauthorizedAccessException has been detected while attempting to read the setup file.";
        internal static string ERR_MSG_CONFIG_READ_SecurityException = "SecurityException has been detected while attempting to read the setup file.";
        internal static string ERR_MSG_INVOICE_STATE = "Status računa za fiskalizaciju nije korektan.";
        /// <summary>
        /// Held as an int, while LpfrMessage looks codes up by string, so 1500 must become "1500"
        /// before it can be used with that table.
        /// </summary>
        internal static int TAG_PIN_REQUIRED = 1500;
    }

    class MessagesPrinter
    {
        private static string[] list;
        /// <summary>
        /// List hands out this array as is, so any caller that reads an entry by index depends on
        /// this order. Inserting or reordering entries shifts every later index.
        /// </summary>
        private static readonly string[] ListSrb = new string[] { 
            "Greška", "Poruka", "Obaveštenje", "Potvrda", "Prijava", "Autorizacija", "DA", "NE", "Molim sačekajte...", 
            "Albeno Pos - ", "(c) 2005-2010 Albeno. Sva prava zadržana.", "Identifikacija neuspešna", 
            "Onemogućen uspešan start", "Neodgovarajuća konfiguracija", "Greška u inicijalizaciji štampača",
            "Ne postoje definisani parametri za proveru", "Niste uneli neophodne podatke", 
            "PIB kupca", "JMBG", "Broj diplomatske legitimacije", "Broj SNPDV", "Broj LNPDV",
            "Referentni broj i vreme poslednjeg storniranog avansnog računa",
            "Zbir svih primljenih avansa i zbir svih poreza primljenih iz avansnog računa",
            "Referentni broj i vreme računa sa koga se vraća roba",
            "Referentni broj i vreme računa koji se kopira",
            "Datum i vreme obavljene uplate",
            "Referentni broj i vreme avansnog računa koji se stornira (tj. postaje deo konačnog računa)",
            "Opciono polje kupca", "Broj ZPPPDV", "Broj obrasca refakcije",
            "Šifra vrste plaćanja nema definisan enumerator", "Vrste plaćanja nemaju definisane enumeratore"
        };

        static MessagesPrinter()
        {
            // The static constructor runs before List is first read, so List is never null.
            MessagesPrinter.list = MessagesPrinter.ListSrb;
        }

        public static string[] List
        {
            get
            {
                // Returns the same array each time, not a copy, so a caller that writes an element
                // changes it for every later reader.
                return MessagesPrinter.list;
            }
        }
    }
}
