/*
 * Declares a serializable class of five decimal amounts and one boolean flag, all internal
 * auto-properties that any code in the assembly can read and set.
 */
using System;
using Albeno.Pos.Hosts;
using Albeno.Pos;
namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// Serializable lets the runtime serializers write and read the values of these
    /// auto-properties.
    /// </summary>
    [Serializable]
    class CheckStatusCash
    {
        internal decimal StanjeDepozit { get; set; }
        internal decimal IzlazGotovine { get; set; }
        internal decimal Gotovina { get; set; }
        internal decimal StanjeKase { get; set; }
        internal decimal StanjeKase_Minus_DepozitGift { get; set; }
        internal bool DaLiDepozitGift { get; set; }
    }
}
