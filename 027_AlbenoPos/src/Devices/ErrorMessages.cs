/*
 * Holds the fixed status texts that the error-flag classes append for set printer bits; each flag
 * class creates its own instance.
 */
namespace Albeno.Pos.Devices
{
    internal class ErrorMessages
    {
        internal string NoDisplay = "DA LI JE DISPLAY POVEZAN";
        internal string DateTimeNotSet = "DATUM/VREME NISU ZADATI";
        internal string LidOpened = "POKLOPAC PRINTERA OTVOREN";
        internal string PaperCheckGeneral = "PAPIR U FISKALNOM ŠTAMPAČU";
        internal string FiscalMemoryFull = "FISKALNA MEMORIJA POPUNJENA";
        internal string LessThan50Slots = "PREOSTALO MANJE OD 50 MESTA U FISK. MODULU";
        internal string NoModuleFiscalMemory = "NE POSTOJI MODUL FISKALNE MEMORIJE";
    }
}
