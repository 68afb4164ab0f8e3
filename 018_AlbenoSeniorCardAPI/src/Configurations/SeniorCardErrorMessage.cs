/*
 * Error texts that SeniorCardGetStatus puts into SeniorCardResponseResult.Error. CardMissing,
 * CardInactive, CardCancelled and CardExcluded map service outcomes, UnhandledException covers
 * unknown codes, and Exception covers failed requests.
 */
namespace Albeno.SeniorCardAPI.Configurations
{
    internal class SeniorCardErrorMessage
    {
        internal const string CardMissing = "Broj kartica ne postoji.";
        internal const string CardInactive = "Kartica nije aktivna.";
        internal const string CardCancelled = "Kartica je Ugašena.";
        internal const string CardExcluded = "Kartica je isključena iz transakcija.";
        internal const string UnhandledException = "NEOBRAĐENA GREŠKA.";
        internal const string Exception = "Servis za proveru statusa Penzionerskih kartica nije dostupan";
        internal const string Unauthorized = "Nemate ovlašćenje za korišćenje servisa za proveru penzionerskih kartica";
    }
}
