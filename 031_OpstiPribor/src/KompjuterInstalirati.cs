/*
 * Converts an install choice (not set, do, don't) to and from a one-character text and a nullable
 * bool, through one shared instance.
 */
using System;

namespace OpstiPribor
{
    public class KompjuterInstalirati
    {
        /// <summary>
        /// NEDEFINISANO, with value 0, is also the enum's default value.
        /// </summary>
        public enum Instalirati
        {
            NEDEFINISANO = 0,
            Uradi = 1,
            NE = 2
        }

        private static KompjuterInstalirati kompjuterInstalirati;

        private KompjuterInstalirati()
        { 
        
        }

        public static KompjuterInstalirati getKompjuterInstalirati()
        {

            if (kompjuterInstalirati == null)
            {
                kompjuterInstalirati = new KompjuterInstalirati();
            }

            return kompjuterInstalirati;
        }

        /// <summary>
        /// Uradi maps to "+", NE to "-", and NEDEFINISANO to an empty string.
        /// </summary>
        public string mapInstaliratiEnumString(Instalirati instalirati)
        {
            string mapirano = "";

            if (instalirati == Instalirati.Uradi)
            {
                mapirano = "+";
            }
            else if (instalirati == Instalirati.NE)
            {
                mapirano = "-";
            }
            
            return mapirano;
        }

        /// <summary>
        /// Only "-" gives NE; any other text, including "+" and the empty string from NEDEFINISANO,
        /// gives Uradi, so the unset state does not survive a round trip through text. A null
        /// argument throws, since CompareTo is called on it.
        /// </summary>
        public KompjuterInstalirati.Instalirati razmapirajInstaliratiString(string mapirano)
        {
            KompjuterInstalirati.Instalirati instalirati = KompjuterInstalirati.Instalirati.Uradi;

            if (mapirano.CompareTo("-") == 0)
            {
                instalirati = KompjuterInstalirati.Instalirati.NE;
            }
            
            return instalirati;
        }


        /// <summary>
        /// Maps all three states, with null standing for NEDEFINISANO, so this pair of methods
        /// round-trips every value.
        /// </summary>
        public bool? mapInstaliratiEnumBool(Instalirati instalirati)
        {
            bool? mapirano = null;

            if (instalirati == Instalirati.Uradi)
            {
                mapirano = true;
            }
            else if (instalirati == Instalirati.NE)
            {
                mapirano = false;
            }

            return mapirano;
        }

        public KompjuterInstalirati.Instalirati razmapirajInstaliratiBool(bool? mapirano)
        {
            KompjuterInstalirati.Instalirati instalirati = KompjuterInstalirati.Instalirati.NEDEFINISANO;

            if (mapirano == true)
            {
                instalirati = KompjuterInstalirati.Instalirati.Uradi;
            }
            else if (mapirano == false)
            {
                instalirati = KompjuterInstalirati.Instalirati.NE;
            }

            return instalirati;
        }



    }
}
