/*
 * One item line in the replicator JSON body, filled by ReplicatorManager from a collected discount
 * entry.
 */
using System.Runtime.Serialization;

namespace Albeno.Pos.Replicator
{
    [DataContract]
    public class StavkaRacuna
    {
        [DataMember]
        public int fk_Artikal { get; set; }

        [DataMember]
        public decimal kolicina { get; set; }

        [DataMember]
        public decimal cenaCenovnik { get; set; }

        [DataMember]
        public decimal prodajnaCena { get; set; }

        [DataMember]
        public decimal procenatPopusta { get; set; }

        [DataMember]
        public decimal iznosPopusta { get; set; }

        [DataMember]
        public int tipAkcije { get; set; }

        [DataMember]
        public string dodatniPodatak { get; set; }

        /// <summary>
        /// Not a DataMember, so it is left out of the JSON when the class is serialized as a data
        /// contract.
        /// </summary>
        public int IDTransakcije;

    }
}
