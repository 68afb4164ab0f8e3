/*
 * Snapshot of product, client, limit, database and invoice-count data for one monitoring report,
 * with an embedded MonitorTaskResponse. It has properties only and no logic.
 */
using System;

namespace SYVEREL.Common
{
    public class MonitorData
    {
        public string ProductID { get; set; }
        public string HardwareID { get; set; }
        public string SerialNumber { get; set; }
        public string ProductVersion { get; set; }
        public string ProductState { get; set; }
        /// <summary>
        /// Not nullable, so when unset it holds DateTime.MinValue.
        /// </summary>
        public DateTime ExpirationDateOnClient { get; set; }
        /// <summary>
        /// Nullable bool, giving three states: true, false or not reported.
        /// </summary>
        public bool? BEInicijalizovan { get; set; }
        public string SmartCardReader { get; set; }
        public bool PINInserted { get; set; }

        public string ClientIP { get; set; }
        public string ClientPort { get; set; }
        public string ClientOS { get; set; }
        public string ClientDeviceName { get; set; }
        public string UserDeviceName { get; set; }
        public string Korisnik { get; set; }
        public string JID { get; set; }

        public string PIB { get; set; }
        public string ProdajnoMesto { get; set; }
        public string Adresa { get; set; }
        public string Opstina { get; set; }
        public decimal? TrenutniLimit { get; set; }
        public decimal? IskoriscenostLimita { get; set; }
        public DateTime? BEExpirationDate { get; set; }

        public long ClientHddFreeSpace { get; set; }
        public string PoslednjiKreiraniDokumentBroj { get; set; }
        public DateTime? PoslednjiKreiraniDokumentDatumVreme { get; set; }
        public long BrojNeposlatihRacuna { get; set; }
        public DateTime? NajranijiDatumNeposlatihRacuna { get; set; }

        public string TaxCoreEnvironment { get; set; }
        public string TaxCoreAPIURL { get; set; }
        public DateTime ClientDateTime { get; set; }
        public int SetovanjeVremePrijave { get; set; }

        /// <summary>
        /// Embeds a MonitorTaskResponse, whose Tasks list holds an Id, a TaskType and a string per
        /// entry.
        /// </summary>
        public MonitorTaskResponse TaskResponse { get; set; }

        public string MacAddress { get; set; }
        public string ProductRevision { get; set; }
        public DateTime? TokenExpireDate { get; set; }

        /// <summary>
        /// PFRDbSize is a plain long, while LogDbSize is nullable, so only the log size can be
        /// reported as absent.
        /// </summary>
        public long PFRDbSize { get; set; }
        public long? LogDbSize { get; set; }
        /// <summary>
        /// DBStatus is a bare int whose codes are not defined here.
        /// </summary>
        public int DBStatus { get; set; }

        public long BrojSpornihRacuna { get; set; }
        public long BrojPoslatihRacuna { get; set; }
    }
}
