/*
 * A fiscalization response whose nullable sdcDateTime and totalAmount hide the base's non-nullable
 * members of the same name, so absent values read as null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Albeno.Fiscal.Srb
{
    [Serializable]
    public class EsirRequestIdResponse : InvoiceFiscalizationResponsePos
    {
        public DateTime? sdcDateTime { get; set; }
        public decimal? totalAmount { get; set; }
    }
}
