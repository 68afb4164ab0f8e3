namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// EpSignal configuration.
    /// </summary>
    public interface IEpSignalConfiguration
    {

        /// <summary>
        /// Gets or sets Sifra_Preduzeca.
        /// </summary>
        string Sifra_Preduzeca { get; set; }

        /// <summary>
        /// Gets or sets Jezik_Id.
        /// </summary>
        string Jezik_Id { get; set; }

        /// <summary>
        /// Gets or sets DB_Server.
        /// </summary>
        string DB_Server { get; set; }

        /// <summary>
        /// Gets or sets DB_Username.
        /// </summary>
        string DB_Username { get; set; }

        /// <summary>
        /// Gets or sets DB_Password.
        /// </summary>
        string DB_Password { get; set; }

        /// <summary>
        /// Gets or sets Sifra_OJ.
        /// </summary>
        string Sifra_OJ { get; set; }

        /// <summary>
        /// Gets or sets Broj_Kase.
        /// </summary>
        string Broj_Kase { get; set; }

        /// <summary>
        /// Gets or sets Ip_Adresa.
        /// </summary>
        string Ip_Adresa { get; set; }

        /// <summary>
        /// Gets or sets Port.
        /// </summary>
        string Port { get; set; }

        /// <summary>
        /// Gets or sets Interval_Slanja_Racuna.
        /// </summary>
        string Interval_Slanja_Racuna { get; set; }

        /// <summary>
        /// Gets or sets Interval_Provera_Konekcije.
        /// </summary>
        string Interval_Provera_Konekcije { get; set; }

        /// <summary>
        /// Gets or sets Interval_AgentBackup.
        /// </summary>
        string Interval_AgentBackup { get; set; }

        /// <summary>
        /// Gets or sets TimeOutKonekcije.
        /// </summary>
        string TimeOutKonekcije { get; set; }
    }
}
