/*
 * Holds the EpSignal settings as plain strings behind public get/set properties. Every value stays
 * text, ports, intervals and the timeout included, so any parsing is left to the code that uses
 * them.
 */
namespace Albeno.Pos.Configuration
{
    class EpSignalConfiguration : IEpSignalConfiguration
    {
        public string Sifra_Preduzeca { get; set; }

        public string Jezik_Id { get; set; }

        public string DB_Server { get; set; }

        public string DB_Username { get; set; }

        public string DB_Password { get; set; }

        public string Sifra_OJ { get; set; }

        public string Broj_Kase { get; set; }

        public string Ip_Adresa { get; set; }

        public string Port { get; set; }

        public string Interval_Slanja_Racuna { get; set; }

        public string Interval_Provera_Konekcije { get; set; }

        public string Interval_AgentBackup { get; set; }

        public string TimeOutKonekcije { get; set; }
    }
}
