/*
 * Deserialized API-key reply. The constructor presets code -1 and empty strings, so a reply
 * missing status or data keeps those defaults. A code of -1 falls into the manager's
 * unhandled-error branch.
 */
using System.Runtime.Serialization;

namespace Albeno.StartLife.Members
{
    [DataContract]
    public class LifeStartGetApiKeyResponse
    {
        public LifeStartGetApiKeyResponse()
        {
            this.requestid = string.Empty;
            this.status = new ChildCodeDescription() { code = -1, description = string.Empty };
            this.data = new ChildApikey() { apikey = string.Empty };
        }
        [DataMember]
        public string requestid { get; set; }
        [DataMember]
        public ChildCodeDescription status { get; set; }
        [DataMember]
        public ChildApikey data { get; set; }
    }
}
