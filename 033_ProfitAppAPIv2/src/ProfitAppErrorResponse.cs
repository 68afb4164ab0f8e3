/*
 * Shape of an error reply body. Only message is read, by ServerErrorInfo, which appends it to the
 * result's ErrorService text. Every field is a string. If any field in the JSON has a shape that
 * cannot become a string, such as an array, parsing throws and no service detail is reported.
 */
using System.Runtime.Serialization;

namespace ProfitAppAPIv2
{
    [DataContractAttribute]
    public class ProfitAppErrorResponse
    {
        public ProfitAppErrorResponse() {
            status = string.Empty;
            type = string.Empty;
            timestamp = string.Empty;
            message = string.Empty;
            instance = string.Empty;
            sub_errors = string.Empty;
        }

        [DataMember]
        public string status { get; set; }
        
        [DataMember]
        public string type { get; set; }

        [DataMember]
        public string timestamp { get; set; }

        [DataMember]
        public string message { get; set; }

        [DataMember]
        public string instance { get; set; }

        [DataMember]
        public string sub_errors { get; set; }
  
    }

}
