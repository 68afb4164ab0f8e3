/*
 * Token reply body. Newtonsoft fills only the members present in the JSON. Because expires_in
 * starts at -1, a reply without it gives TokenWebGenerator a token that expired one second before
 * it was built.
 */
using System;
using System.Runtime.Serialization;

namespace ProfitAppAPIv2
{
    [DataContract]
    public class ProfitAppAuthorizationResponse
    {
        public ProfitAppAuthorizationResponse()
        {
           
            type = String.Empty;
            access_token = string.Empty;
            expires_in = -1;
            
        }

        [DataMember]
        public string type { get; set; }

        [DataMember]
        public string access_token { get; set; }

        [DataMember]
        public int expires_in { get; set; }

      
    }
}
