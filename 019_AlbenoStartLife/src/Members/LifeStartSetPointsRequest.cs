/*
 * Data contracts for a set-points request. The top level identifies the request, chain, shop and
 * point of sale. It nests the card, bill, cashier, currency and amount details in
 * ChildParametersSet. Member names are the serialized keys, so renaming a property changes the
 * wire format.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.StartLife.Members
{
    [DataContract()]
    public class LifeStartSetPointsRequest
    {
        [DataMember()]
        public string requestid { get; set; }

        [DataMember()]
        public string command
        {
            // Fixed command name with no setter, so every request carries the same value.
            get { return "LYT_SETPOINTS"; }
        }

        [DataMember()]
        public Int16 chainid { get; set; }

        /// <summary>
        /// Nullable, unlike chainid and posno; as value types, those two always carry a number, 0
        /// when unset.
        /// </summary>
        [DataMember()]
        public Int32? shopid { get; set; }

        [DataMember()]
        public string shopname { get; set; }

        [DataMember()]
        public int posno { get; set; }

        [DataMember()]
        public ChildParametersSet parameters { get; set; }

    }

    [DataContract()]
    public class ChildParametersSet
    {
        [DataMember()]
        public string cardno { get; set; }

        [DataMember()]
        public string refbillno { get; set; }

        [DataMember()]
        public string cashierid { get; set; }

        [DataMember()]
         public string cashiername { get; set; }

        [DataMember()]
        public string currency { get; set; }

        /// <summary>
        /// The date and amounts are plain strings here, so they must be formatted before they are
        /// assigned.
        /// </summary>
        [DataMember()]
        public string datetime { get; set; }

        [DataMember()]
        public string billno { get; set; }

        [DataMember()]
        public string billtotal { get; set; }

        [DataMember()]
        public string totalamount { get; set; }

        [DataMember()]
        public string roundamount { get; set; }
    }
}
