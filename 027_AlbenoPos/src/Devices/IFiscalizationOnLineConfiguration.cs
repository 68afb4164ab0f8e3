/*
 * Settable codes and a service path, plus PaymentsPos2PU, a map from int keys to strings whose Add
 * throws on a duplicate key.
 */
namespace Albeno.Pos.Devices {
    using System.Collections.Generic;
    internal interface IFiscalizationOnLineConfiguration{

        string BusinessUnitCode { get; set; }

        string OperatorCode { get; set; }

        string TcrCode { get; set; }

        string PutanjaServisa { get; set; }

        Dictionary<int, string> PaymentsPos2PU { get; set; }

    }
}
