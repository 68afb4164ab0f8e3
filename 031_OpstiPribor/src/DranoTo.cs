/*
 * Turns text into a dash-separated list of numbers and back, and copies a password into a
 * SecureString, all through one shared instance. Encoding multiplies each character code by seven
 * and reverses its decimal digits. Decoding reverses the digits again, divides by seven and
 * rebuilds the character, so it restores anything the encoder produced.
 */
using System;
using System.Linq;
using System.Text;
using System.Security;

namespace OpstiPribor
{
    public class DranoTo
    {
        /// <summary>
        /// The single shared instance, created lazily by getDranoTo.
        /// </summary>
        private static DranoTo dranoTo;

        private DranoTo() { 
        
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        public static DranoTo getDranoTo() {

            if (dranoTo == null) {
                dranoTo = new DranoTo();
            }
            return dranoTo;
        }

        public string VratiEnkriptovaniPodatak(string xText)
        {
            string inputToSave = string.Empty;
            string oneChar = string.Empty;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int vrednost = 0;
            for (int i = 0; i < xText.Length; i++)
            {
                // bacam prvi karakter
                vrednost = Convert.ToChar(xText[i].ToString());
                // prvi karakter sa kojim se mnozi je 7
                vrednost = vrednost * 7;
                // Example: 'A' is 65, times 7 gives 455, which is reversed to "554", so "AB"
                // encodes as "554-264".
                inputToSave = vrednost.ToString();
                // odradicu i reverz
                int brojac = inputToSave.Length - 1;
                oneChar = string.Empty;
                for (int j = brojac; j >= 0; j--)
                {
                    oneChar += inputToSave[j].ToString();
                }

                // Dashes go only between items, so an empty input gives an empty string.
                sb.Append(oneChar);
                // dodam to - za razdvajanje stvari da bi lakse skinuo stavku
                if (i < xText.Length - 1)
                    sb.Append("-");
            }

            return sb.ToString();
        }

        public string VratiDekriptovaniPodatak(string xText, ref bool uspeloDekodiranje)
        {
            uspeloDekodiranje = true;
            // An empty input splits into one empty item, which fails to parse, so the method sets
            // the flag to false and returns "".
            string[] casovi = xText.Split(new char[] { '-' });
            string CasString = string.Empty;
            string oneChar = string.Empty;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int vrednost = 0;
            for (int i = 0; i < casovi.Length; i++)
            {
                // prvo kupim cas

                CasString = casovi[i];
                // pa odradim reverzibilno u suprotnom rasporedu
                int brojac = CasString.Length - 1;
                oneChar = string.Empty;
                for (int j = brojac; j >= 0; j--)
                {
                    oneChar += CasString[j].ToString();
                }
                try
                {
                    vrednost = Convert.ToInt32(oneChar);
                }
                catch
                {
                    uspeloDekodiranje = false;
                    return "";
                }
                // Example: "554" reversed is 455, and dividing by 7 gives 65, which is 'A'. A
                // value that is not a multiple of seven is truncated by the integer division.
                vrednost = vrednost / 7;
                // vrednost pretvaram u jedno slovo
                sb.Append(Convert.ToString(Convert.ToChar(vrednost)));
            }

            return sb.ToString();
        }

        public SecureString EnkodirajSifru(string sifra) {

            // The caller receives a writable SecureString holding each character of sifra in
            // order.
            SecureString secureSifra = new SecureString();

            for (int i = 0; i < sifra.Length; i++)
            {
                char slovo = sifra[i];
                secureSifra.AppendChar(slovo);
            }

            return secureSifra;
        }


    }

    
}
