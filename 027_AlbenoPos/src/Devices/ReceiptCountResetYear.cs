using System;
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    class ReceiptCountResetYear : IReceiptCountResetYear
    {
        internal int resetCounterOnNewFiscalYear;

        internal ReceiptCountResetYear(int resetCounterOnNewFiscalYear)
        {
            this.resetCounterOnNewFiscalYear = resetCounterOnNewFiscalYear;
        }

        /// <summary>
        /// Uzimamo datum proslog zatvaranja dana sa kase, a isto tako uzimamo i godinu u kojoj je vrsena reinicijalizacija 
        /// brojaca fiskalnih racuna cistih i fiskalnih storno racuna. Ukoliko godina iz datuma proslog zatvaranja dana 
        /// nije jednaka godini koja vam se nalazi u varijabli napuni bazu sa 1. Onog trenutka kada se godine budu poklopile 
        /// (to ce biti 1.siječanj ili samo ako budete imali jedan datum bez prethodnog zatvaranja dana sa kase), ova procedura 
        /// ce se vise neće izvršavati.
        /// </summary>
        public Errors ResetCount()
        {
            int currentYear = DateTime.Now.Year;
            DateTime depositDate = Setup.Get(PosConfigurationSetupFlags.C_GET_DEPOSIT, new DateTime(1900, 1, 1));
            int resetedReceiptCounterAtYear = Setup.Get(PosConfigurationSetupFlags.C_GET_RECEIPT_COUNT_RESET_YEAR, 1800);

            // Resets only when the last deposit date is from an earlier year and the reset has not
            // yet run this year, so it runs once per year.
            if (depositDate.Year < currentYear && resetedReceiptCounterAtYear != currentYear)
            {
                Setup.Set(PosConfigurationSetupFlags.C_GET_RECEIPT_COUNT_RESET_YEAR, currentYear);
                Setup.Set(PosConfigurationSetupFlags.POS_CONFIGURATION_E_RECEIPT_COUNTER, resetCounterOnNewFiscalYear);
                // Both values are read back to confirm they were saved; a mismatch is reported as
                // an error.
                resetedReceiptCounterAtYear = Setup.Get(PosConfigurationSetupFlags.C_GET_RECEIPT_COUNT_RESET_YEAR, 1800);
                int ePOSConfigurationCounter = Setup.Get(PosConfigurationSetupFlags.POS_CONFIGURATION_E_RECEIPT_COUNTER, -1);

                if (resetedReceiptCounterAtYear != currentYear || ePOSConfigurationCounter != resetCounterOnNewFiscalYear)
                {
                    return new Errors("NEUSPELO RESETOVANJE BROJAČA FISKALNIH RAČUNA /na početku nove fiskalne godine/");
                }
            }

            return null;
        }
    }
}
