/*
 * Holds five decimal amounts and one boolean flag as settable internal properties; the class is
 * marked serializable and has no logic.
 */
namespace Albeno.Pos.Hosts
{
    using System;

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
