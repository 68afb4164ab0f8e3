/*
 * Contract for the API-key request body. LifeStartAuthorization sends the same three fields from
 * an anonymous object instead.
 */
using System.Runtime.Serialization;

namespace Albeno.StartLife.Members
{
    [DataContract]
    internal class LifeStartGetApiKeyRequest
    {
        public LifeStartGetApiKeyRequest()
        {
        }
        
        [DataMember]
        internal string requestid { get; set; }

        [DataMember]
        internal string username { get; set; }
        [DataMember]
        internal string password { get; set; }
    }
}
