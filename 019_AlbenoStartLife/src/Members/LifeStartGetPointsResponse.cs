/*
 * Data contracts for the reply to a points query. The top level carries the request id, a status
 * object, insurance data and a warning block. The nested types keep their amounts as strings.
 * Member names are the serialized keys, so renaming a property changes the wire format.
 */
using System.Runtime.Serialization;

namespace Albeno.StartLife.Members
{
    [DataContract()]
    public class LifeStartGetPointsResponse
    {
        [DataMember()]
        public string requestid { get; set; }

        [DataMember()]
        public ChildCodeDescription status { get; set; }

        [DataMember()]
        public ChildDataInsurance data { get; set; }

        [DataMember()]
        public ChildWarningInsurance warning { get; set; }
    }

     [DataContract()]
    public class ChildDataInsurance
    {
        [DataMember()]
        public string lifeamount { get; set; }

        /// <summary>
        /// Unlike the string amounts, years is an int, so a reply that lacks it reads as 0.
        /// </summary>
        [DataMember()]
        public int yearsinsurance { get; set; }

        [DataMember()]
        public bool active { get; set; }

        [DataMember()]
        public string amountmax { get; set; }

        /// <summary>
        /// Per-field errors as name and message pairs; when the reply has no errors entry, this
        /// array stays null.
        /// </summary>
        [DataMember()]
        public ChildDataInsuranceErrors[] errors { get; set; }
    }

     [DataContract()]
    public class ChildDataInsuranceErrors
     {
         [DataMember()]
         public string name { get; set; }

         [DataMember()]
         public string message { get; set; }
     }

     [DataContract()]
    public class ChildWarningInsurance
     {
         [DataMember()]
         public string lifeamount { get; set; }

         [DataMember()]
         public string roundamount { get; set; }

         [DataMember()]
         public string addamount { get; set; }
     }

}
