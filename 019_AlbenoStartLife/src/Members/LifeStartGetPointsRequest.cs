/*
 * Get-points request that is serialized as the JSON body. command is read-only and fixed to
 * LYT_GETPOINTS. chainid and requestid also go into the signature, which is computed once in the
 * LifeStartGetPoints constructor.
 */
using System.Runtime.Serialization;

namespace Albeno.StartLife.Members
{
    [DataContract]
    public class LifeStartGetPointsRequest
    {
        [DataMember]
        public string requestid { get; set; }
        [DataMember]
        public string command { get { return LifeStartMethod.LYT_GETPOINTS_COMMAND; } }
        [DataMember]
        public short chainid { get; set; }
        [DataMember]
        public int? shopid { get; set; }
        [DataMember]
        public string shopname { get; set; }
        [DataMember]
        public int posno { get; set; }

        [DataMember]
        public ChildParameters parameters { get; set; }
    }
}
