/*
 * Data contract for the JSON body ReplicatorManager posts: card track, timestamp, final total,
 * optional journal text, item lines and the sector Ptr in OrgJedID.
 */
using System.Runtime.Serialization;

namespace Albeno.Pos.Replicator
{
    [DataContract]
    public class Racun
    {
        [DataMember]
        public string authorizationKey { get; set; }

        [DataMember]
        public string zapisNaKartici { get; set; }

        /// <summary>
        /// Filled as a yyyy-MM-ddTHH:mm:ss string.
        /// </summary>
        [DataMember]
        public string datumVreme { get; set; }

        [DataMember]
        public decimal krajnjiIznosRacuna { get; set; }
        
        [DataMember]
        public string journalRaw { get; set; }


        [DataMember]
        public StavkaRacuna[] stavkeRacuna { get; set; }

        [DataMember]
        public int OrgJedID { get; set; }
    }
}
