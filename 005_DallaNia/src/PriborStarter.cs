using System;

namespace DallaNia
{
    // pribor za rad sa startovanjem
    public class PriborStarter
    {
        // enumeracije
        // za tip umeša
        public enum TipStartera { NEDEFINISANO = 0, POSSTANDARD = 1 };

        // interna klasa koja drži nazive procesa
        public class NaziviStarteraIprocesa
        {
            // fiksno polje za pos standard kao naziv umeša
            private static string posStandard = "PosStandard";
            /// <summary>
            /// The process name is the executable name without ".exe", matching getPosStandardExe
            /// minus the extension.
            /// </summary>
            private static string posStandardProces = "Albeno.Pos";
            private static string posStandardExe = "Albeno.Pos.exe";

            private static string imeAlataPos = "Pos";

            // accessor
            public static string getPosStandard()
            {
                return posStandard;
            }
            public static string getPosStandardProces()
            {
                return posStandardProces;
            }
            public static string getPosStandardExe()
            {
                return posStandardExe;
            }
            // pritavanje imena alata
            public static string getImeAlata(TipStartera tipStartera)
            {
                // Any type other than POSSTANDARD, including NEDEFINISANO, gets an empty name.
                if (tipStartera == TipStartera.POSSTANDARD)
                {
                    return imeAlataPos;
                }
                return "";
            }
        }
        // za nacin pokretanja
        // enum za nacin pokretanja
        public enum NacinPokretanja { GUI = 1, CUI = 2 };
        // konstruktor
        public PriborStarter()
        {
        }
        // pretraga tipa startera
        public TipStartera nadjiTipStartera(string starter)
        {
            // provera da li je POS standard
            if (starter.CompareTo(NaziviStarteraIprocesa.getPosStandard()) == 0)
            {
                // The match is exact and case-sensitive under the current culture, and starter
                // must not be null. Only "PosStandard" maps to POSSTANDARD.
                return TipStartera.POSSTANDARD;
            }
            return TipStartera.NEDEFINISANO;
        }
    }
}
