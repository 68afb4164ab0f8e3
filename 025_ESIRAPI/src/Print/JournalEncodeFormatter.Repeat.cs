/*
 * Deletes the single space after each of three fixed labels wherever it occurs, so "label: x"
 * becomes "label:x"; labels are processed in list order, and null input throws.
 */
using System;

namespace ESIR_API.Print
{
  
    internal class JournalEncodeFormatter:IJournalEncodeFormatter
    {
           private readonly string[] ListReplace=new string[]{"Opciono polje kupca:",
                                                     "Drugo bezgotovinsko placanje:",
            																		"Instant placanje:"};
        public  string Replace(string input)
        {
            foreach (string item in this.ListReplace)
            {
                input = input.Replace(string.Format("{0} ", item), item);
            }
            
            return input;   
        }   
    }
}
