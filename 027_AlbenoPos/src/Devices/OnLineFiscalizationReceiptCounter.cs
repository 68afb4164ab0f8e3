/*
 * Keeps the fiscal receipt counter in setup under POS_CONFIGURATION_E_RECEIPT_COUNTER, with -2 as
 * the value for unset or failed. Generate seeds an unset counter with 0. GetFiscalReceiptSugested
 * computes the next number without storing it. Set stores that number for an original receipt,
 * while a copy always gets 1. ErrorsResult builds the message used when no number can be produced.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    partial class OnLineFiscalizationReceiptCounter
    {
        private const int POS_CONFIGURATION_E_RECEIPT_COUNTER_CHECK_VALUE = -2;

        public static void Generate()
        {
            int POS_CONFIGURATION_E_RECEIPT_COUNTER = Setup.Get(PosConfigurationSetupFlags.POS_CONFIGURATION_E_RECEIPT_COUNTER,
                                                                                                                        POS_CONFIGURATION_E_RECEIPT_COUNTER_CHECK_VALUE);

            // Only exactly -2 triggers seeding; any other stored value, including other negatives,
            // is left alone.
            if (POS_CONFIGURATION_E_RECEIPT_COUNTER == POS_CONFIGURATION_E_RECEIPT_COUNTER_CHECK_VALUE)
            {
                Setup.SetValueCustom(PosConfigurationSetupFlags.POS_CONFIGURATION_E_RECEIPT_COUNTER, 0.ToString(), 1);
            }
        }

        public static int GetFiscalReceiptSugested(long defaultValue)
        {
            int POS_CONFIGURATION_E_RECEIPT_COUNTER = Setup.Get(PosConfigurationSetupFlags.POS_CONFIGURATION_E_RECEIPT_COUNTER,
                                                                                                                POS_CONFIGURATION_E_RECEIPT_COUNTER_CHECK_VALUE);

            // Any negative stored value falls back to defaultValue. Otherwise the stored counter
            // plus one is returned, so 41 gives 42.
            if (POS_CONFIGURATION_E_RECEIPT_COUNTER < 0)
            {
                return (int)defaultValue;
            }

            POS_CONFIGURATION_E_RECEIPT_COUNTER += 1;

            return POS_CONFIGURATION_E_RECEIPT_COUNTER;
        }

        public static int Set(bool isCopy)
        {
            try
            {
                if (isCopy)
                {
                    return 1;
                }

                // Passing -2 as the default makes an unset counter come back negative, which Set
                // reports as -2 without writing anything.
                long POS_CONFIGURATION_E_RECEIPT_COUNTER = GetFiscalReceiptSugested(POS_CONFIGURATION_E_RECEIPT_COUNTER_CHECK_VALUE);

                if (POS_CONFIGURATION_E_RECEIPT_COUNTER < 0)
                {
                    return POS_CONFIGURATION_E_RECEIPT_COUNTER_CHECK_VALUE;
                }

                // Any exception from reading or writing setup also yields -2.
                Setup.Set(PosConfigurationSetupFlags.POS_CONFIGURATION_E_RECEIPT_COUNTER, (int)POS_CONFIGURATION_E_RECEIPT_COUNTER);

                return (int)POS_CONFIGURATION_E_RECEIPT_COUNTER;
            }
            catch
            {
                return POS_CONFIGURATION_E_RECEIPT_COUNTER_CHECK_VALUE;
            }
        }

        public static int GetFiscalReceiptCurrentReal()
        {
            return Setup.Get(PosConfigurationSetupFlags.POS_CONFIGURATION_E_RECEIPT_COUNTER,
                                      POS_CONFIGURATION_E_RECEIPT_COUNTER_CHECK_VALUE);
        }

        public static Errors ErrorsResult(int receiptCounter)
        {
            // Only a positive counter is quoted in the message, so -2 or 0 adds nothing.
            return new Errors(string.Format("GREŠKA PRILIKOM GENERISANJA FISKALNOG BROJA RAČUNA {0} (KONTAKTIRAJTE ADMNINISTRATORA). FISKALIZACIJA NIJE MOGUĆA.", receiptCounter > 0 ? "[BROJ = " + receiptCounter + "]" : string.Empty));
        }
    }
}
