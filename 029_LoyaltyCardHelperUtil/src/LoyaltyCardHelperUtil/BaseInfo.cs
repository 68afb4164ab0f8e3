/*
 * Serializable base result holding an error message, a result code and an HTTP status, which
 * default to empty, 0 and OK; IsOK is derived from the first two.
 */
using System.Net;
using System.Runtime.Serialization;
namespace LoyaltyCardHelperUtil
{
    [DataContract]
    public class BaseInfo
    {
        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public int ResultCode { get; set; }

        [DataMember]
        public HttpStatusCode httpStatusCode { get; set; }

        public BaseInfo()
        {
            ErrorMessage = "";
            ResultCode = 0;
            httpStatusCode = HttpStatusCode.OK;
        }

        [IgnoreDataMember]
        public bool IsOK
        {
            get
            {
                // httpStatusCode is not checked, and a message of only whitespace still counts as
                // no error.
                return string.IsNullOrWhiteSpace(ErrorMessage) && ResultCode == 0;
            }
        }
    }
}
