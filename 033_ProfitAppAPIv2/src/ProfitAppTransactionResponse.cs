/*
 * Reply body of a transaction post; only DataMember properties take part in serialization. All
 * fields are strings that start empty, so a reply missing a field leaves it empty rather than
 * null. An error body shaped like ProfitAppErrorResponse shares no names with these fields, so
 * parsing one leaves them all empty.
 */
using System.Runtime.Serialization;

namespace ProfitAppAPIv2
{
    [DataContract]
    public class ProfitAppTransactionResponse
    {
        public ProfitAppTransactionResponse()
        {
            request_id = string.Empty;
            transaction_id = string.Empty;
            transaction_fee = string.Empty;
            cashback = string.Empty;
            currency = string.Empty;
        }
  

        [DataMember]
        public string transaction_id { get; set; }

        [DataMember]
        public string cashback { get; set; }

        [DataMember]
        public string currency { get; set; }

        [DataMember]
        public string request_id { get; set; }

        [DataMember]
        public string transaction_fee { get; set; }

    }
}
